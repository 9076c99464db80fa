/*
 * Writes the inventory's scarab count to this object's label on enable and on each
 * UpdateScarabsCount call.
 */
using UnityEngine;

public class TotalScarabsUI : MonoBehaviour
{
	private UILabel _countLabel;
	
	public void UpdateScarabsCount()
	{
		_countLabel.text = DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.Scarab).ToString();
	}

	protected void Awake()
	{
		// Cached once here, because both later writes rely on it.
		_countLabel = GetComponent<UILabel>();
	}
	
	protected void OnEnable()
	{
		_countLabel.text = DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.Scarab).ToString();
	}
}
