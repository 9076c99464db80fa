/*
 * Runs the skin store carousel. Each frame, when the centered item changes, only that item is
 * enabled and the _phero and _madu preview objects switch to its skin. SelectSkin deselects every
 * item and marks the centered one selected. It also activates that skin and stores its numeric
 * value under "SelectedSkin". BuySkin checks the scarab balance and shows a dialog. Confirming
 * spends the scarabs, grants one skin item, saves, increments three achievements, refreshes the
 * counters and notifies the item.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIStoreSkinHandler : MonoBehaviour {

	public GameObject _grid;
	
	public GameObject _phero;
	public GameObject _madu;
	
	public SoundEffectManager _buyingSound;
	
	private List<StoreSkinItem> _items;
	private UICenterOnChild _centerOnChild; 
	/// <summary>
	/// Written by SelectSkin and BuySkin. OnPurchaseConfirm uses whichever item was stored here
	/// most recently.
	/// </summary>
	private StoreSkinItem _skin;
	private StoreSkinItem _previousItem;
	
	public void SelectSkin()
	{
        _skin = _centerOnChild.centeredObject.GetComponent<StoreSkinItem>();

        // Every item is deselected first, so only the centered one shows as selected after
        // HandleSelectClick.
        foreach (StoreSkinItem item in _items)
        {
            item.HandleDeselect();
        }
        
		_skin.HandleSelectClick();
		
		GameManager.Instance.SkinsHandler.ActivateSkin(_skin.Skin);

        // The skin is stored as the enum's int value, so the setting holds a number.
        DataManager.Instance.GameSettings.Set<int>("SelectedSkin", (int)_skin.Skin);
    }
	
	public void BuySkin()
	{
        _skin = _centerOnChild.centeredObject.GetComponent<StoreSkinItem>();

        if (DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.Scarab) >= _skin.SkinPrice)
        {
            GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", string.Format("Confirm purchase of {0} scarabs.", _skin.SkinPrice),
                                                        "Yes", "Cancel", false, OnPurchaseConfirm, null);
        }
        else
        {
            GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "You do not have enough scarabs to buy this item.", "Ok", string.Empty
                                                        , false, null, null);
        }
    }
	
	private void OnPurchaseConfirm()
	{
		_buyingSound.Play();
		
		DataManager.Instance.Inventory.SetItemUsed(InventoryDataManager.Items.Scarab, _skin.SkinPrice);
		// A skin is granted as a single inventory item, while powerups are granted in pack-sized
		// amounts.
		DataManager.Instance.Inventory.SetItemGained(_skin.SkinInventoryItem, 1);
        DataManager.Instance.SaveAllLocal();

        // Each purchase increments all three SuitUp achievements, one call each.
        DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.SuitUp1, null);
        DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.SuitUp2, null);
        DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.SuitUp3, null);

        foreach (TotalScarabsUI totalScarabsUI in FindObjectsOfType(typeof(TotalScarabsUI)))
        {
            totalScarabsUI.UpdateScarabsCount();
        }

        _skin.HandleBuyClick();
    }
    
    private void CheckMiddleItem()
	{
        if (_centerOnChild.centeredObject.GetComponent<StoreSkinItem>() == _previousItem)
        {
            return;
        }

        foreach (StoreSkinItem item in _items)
        {
            item.DisableItem();
        }

        _centerOnChild.centeredObject.GetComponent<StoreSkinItem>().EnableItem();

        StoreSkinItem skin = _centerOnChild.centeredObject.GetComponent<StoreSkinItem>();
        // The preview objects change as soon as an item is centered, before any purchase or
        // selection.
        GameManager.Instance.SkinsHandler.ActivateSkin(_phero, _madu, skin.Skin);

        _previousItem = _centerOnChild.centeredObject.GetComponent<StoreSkinItem>();
    }

    private void CheckErrors()
    {
        // Missing references are only logged, and execution continues afterwards.
        if (_phero == null)
        {
            Debug.LogError(string.Format("Phero cannot be left null in gameObject: {0}.", gameObject.name));
        }

        if (_madu == null)
        {
            Debug.LogError(string.Format("Madu cannot be left null in gameObject: {0}.", gameObject.name));
        }

        if (_grid == null)
        {
            Debug.LogError(string.Format("Scrollview Grid cannot be left null in gameObject: {0}.", gameObject.name));
        }
    }
	
	protected void Awake()
	{
		// Items are gathered from this object's own children, not from _grid as in the powerup
		// handler.
		_items = new List<StoreSkinItem>(GetComponentsInChildren<StoreSkinItem>());
		_centerOnChild = _grid.GetComponent<UICenterOnChild>();
		_previousItem = null;
	}

    protected void OnEnable()
    {
        // The checks repeat each time the object is enabled again.
        CheckErrors();
    }

    protected void Update()
    {
        CheckMiddleItem();
    }
}
