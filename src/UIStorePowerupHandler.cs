/*
 * Runs the powerup store carousel. Each frame it finds the grid child that the centering component
 * has centered, and only that item is enabled. BuyPowerup reads the centered item and compares the
 * scarab balance with its price. It then shows either a confirm dialog or a not-enough dialog.
 * Confirming spends the scarabs, grants the pack, saves, refreshes every scarab counter and
 * notifies the item. SetPowerup swaps the sprite animation to match an inventory item.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIStorePowerupHandler : MonoBehaviour {

	public GameObject _grid;
	public SoundEffectManager _buyingSound;
	
	private List<StorePowerupItem> _items;
	private UICenterOnChild _centerOnChild; 
	private UISpriteAnimation _spriteAnimation;
	private StorePowerupItem _previousItem;
	
	/// <summary>
	/// Set by BuyPowerup and read later by OnPurchaseConfirm. The confirmed purchase therefore uses
	/// the item that was centered when Buy was pressed, even if the carousel moves while the dialog
	/// is open.
	/// </summary>
	private StorePowerupItem _powerup;
	
	public void BuyPowerup()
	{
        _powerup = _centerOnChild.centeredObject.GetComponent<StorePowerupItem>();

        // The comparison is >=, so a balance exactly equal to the price is enough, for example 50
        // scarabs for a 50-scarab item.
        if (DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.Scarab) >= _powerup.ItemPrice)
        {
            GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", string.Format("Confirm purchase of {0} scarabs.", _powerup.ItemPrice),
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

        // Scarabs are deducted before the item is granted, and the save below persists both
        // changes together.
        DataManager.Instance.Inventory.SetItemUsed(InventoryDataManager.Items.Scarab, _powerup.ItemPrice);
        DataManager.Instance.Inventory.SetItemGained(_powerup.Item, _powerup.ItemPackSize);
        DataManager.Instance.SaveAllLocal();

		// Every TotalScarabsUI in the scene is refreshed so that all visible balances show the
		// reduced amount.
		foreach (TotalScarabsUI totalScarabsUI in FindObjectsOfType(typeof(TotalScarabsUI)))
		{
			totalScarabsUI.UpdateScarabsCount();
		}

        _powerup.HandleBuyClick();
    }

	public void SetPowerup(InventoryDataManager.Items item)
	{
		string nextPowerup = ConvertItemToPowerup(item);
		_spriteAnimation.namePrefix = nextPowerup;
		// Restarting the animation makes the new prefix take effect from its first frame.
		_spriteAnimation.ResetToBeginning();
	}
	
	private string ConvertItemToPowerup(InventoryDataManager.Items item)
	{
		switch (item)
		{
		case InventoryDataManager.Items.None:
			break;
		case InventoryDataManager.Items.DoubleLengthBandage:
			return "double_00";
		case InventoryDataManager.Items.FeatherFall:
			return "feather_00";
		case InventoryDataManager.Items.StunBandage:
			return "stun_00";
		case InventoryDataManager.Items.StrongBandage:
			return "powerbandage_00";
		case InventoryDataManager.Items.MaduFly:
			return "";
		case InventoryDataManager.Items.FloatingBalloon:
			return "balloon_00";
		case InventoryDataManager.Items.Armour:
			return "armour_00";
		case InventoryDataManager.Items.ElixirOfLife:
			return "elixir_00";
		}
		
		// None, and any item without a case, falls through to this empty prefix.
		return string.Empty;
	}
	
	private void CheckMiddleItem()
	{
        // Skips the work on frames where the centered item has not changed. Because _previousItem
        // starts as null, the first comparison after Awake does not skip.
        if (_centerOnChild.centeredObject.GetComponent<StorePowerupItem>() == _previousItem)
        {
            return;
        }

        foreach (StorePowerupItem item in _items)
        {
            item.DisableItem();
        }

        _centerOnChild.centeredObject.GetComponent<StorePowerupItem>().EnableItem();

        _previousItem = _centerOnChild.centeredObject.GetComponent<StorePowerupItem>();
    }
	
	protected void Awake()
	{
        // Items are collected once from the grid's children, so only these items are disabled on
        // each change.
        _items = new List<StorePowerupItem>(_grid.GetComponentsInChildren<StorePowerupItem>());
		_centerOnChild = _grid.GetComponent<UICenterOnChild>();
		_spriteAnimation = GetComponentInChildren<UISpriteAnimation>();
		_previousItem = null;
	}
	
	protected void Update()
	{
        CheckMiddleItem();
    }
}
