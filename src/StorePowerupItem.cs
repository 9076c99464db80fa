/*
 * Shows one powerup pack in the store. Awake finds this object's sprite, the first label at or
 * below it, and the scene's powerup handler. OnEnable writes the pack size, and the store switches
 * focus through EnableItem and DisableItem. Focusing enlarges the icon and pack label, fills the
 * title, description, price and owned-count labels, and tells the handler which powerup is shown.
 * Unfocusing only shrinks them back. A buy click refreshes the owned count.
 */
using UnityEngine;

public class StorePowerupItem : MonoBehaviour {

    private const int ICON_SIZE = 35;
    private const int ICON_FOCUS_SIZE = 57;
    private const int FONT_SIZE = 10;
    private const int FONT_FOCUS_SIZE = 14;
    private const string CURRENT_AMOUNT = "You Have:  {0}";
    /// <summary>
    /// Pack label format; a pack of 3 reads "X3".
    /// </summary>
    private const string PACK_SIZE = "X{0}";
    public InventoryDataManager.Items _item;                        //Inventory item sold in the store
    public string _title;                                           //Item title
    public string _description;                                     //Description for the item
    public int _price;                                              //Item price
    public int _packSize;
    /// <summary>
    /// These four labels are written by EnableItem and not cleared by DisableItem.
    /// </summary>
    public UILabel _titleLabel;
    public UILabel _descrptionLabel;
    public UILabel _priceLabel;
    public UILabel _currentAmount;
    private UISprite _icon;
    /// <summary>
    /// Found in Awake, which Unity runs before OnEnable on the same object.
    /// </summary>
    private UILabel _packSizeLabel;
    private UIStorePowerupHandler _powerupsHandler;
    
    public InventoryDataManager.Items Item { 
        get{ return _item; }
    }
    
    public int ItemPackSize { 
        get{ return _packSize; }
    }
    
    public int ItemPrice { 
        get{ return _price; } 
    }
    
    public void HandleBuyClick() {
        _currentAmount.text = string.Format( CURRENT_AMOUNT, DataManager.Instance.Inventory.GetItemAmount( _item ) );
    }
    
    public void EnableItem() {
        _icon.height = ICON_FOCUS_SIZE;
        _icon.width = ICON_FOCUS_SIZE;
        _titleLabel.text = _title;
        _descrptionLabel.text = _description;
        _priceLabel.text = _price.ToString();
        _packSizeLabel.fontSize = FONT_FOCUS_SIZE;
        _powerupsHandler.SetPowerup(_item);
        _currentAmount.text = string.Format( CURRENT_AMOUNT, DataManager.Instance.Inventory.GetItemAmount( _item ) );
    }
    
    public void DisableItem() {
        _icon.height = ICON_SIZE;
        _icon.width = ICON_SIZE;
        _packSizeLabel.fontSize = FONT_SIZE;
    }
    
    void Awake() {
        _icon = GetComponent<UISprite>();
        _packSizeLabel = GetComponentInChildren<UILabel>();
        // The first UIStorePowerupHandler in the scene; EnableItem needs one to exist when it
        // runs.
        _powerupsHandler = FindObjectOfType(typeof(UIStorePowerupHandler)) as UIStorePowerupHandler;
    }
    
    void OnEnable() {
       _packSizeLabel.text = string.Format( PACK_SIZE, _packSize );
    }
}
