using UnityEngine;

public class StoreSkinItem : MonoBehaviour {

    private const int ICON_SIZE = 35;
    private const int ICON_FOCUS_SIZE = 57;
    public InventoryDataManager.Items _item;                    //Item back reference
    public SkinsHandler.AvailableSkins _skin;                   //Skin selected
    public string _title;                                       //Item's title
    public string _description;                                 //Item's description
    public int _price;                                          //Item's price
    public UILabel _titleLabel;
    public UILabel _descrptionLabel;
    public UILabel _priceLabel;
    public GameObject _selectButton;                            //Select button reference
    public GameObject _buyButton;                               //Buy button reference
    public GameObject _selectedIcon;                            //Selected icon reference
    private UISprite _icon;
    
    public SkinsHandler.AvailableSkins Skin { 
        get{ return _skin; }
    }
    
    public InventoryDataManager.Items SkinInventoryItem { 
        get{ return _item; }
    }
    
    public int SkinPrice { 
        get{ return _price; } 
    }
    //Update when the select button is pressed
    public void HandleSelectClick() {
        _selectedIcon.SetActive( true );
    }
    //Called when the user changes the selected skin
    public void HandleDeselect() {
        _selectedIcon.SetActive( false );
    }
    //Update when the buy button is pressed
    public void HandleBuyClick() {
        SetSelectBuyButton();
    }
    //Figures out whether to include the select/buy button according
    //to the amount in inventory
    private void SetSelectBuyButton() {
        if( DataManager.Instance.Inventory.GetItemAmount( _item ) == 0 ) {
            if( _item == InventoryDataManager.Items.DefaultSkin ) {
                _buyButton.SetActive( false );
                _selectButton.SetActive( true );
            } else {
                _buyButton.SetActive( true );
                _selectButton.SetActive( false );
            }
        } else {
            _buyButton.SetActive( false );
            _selectButton.SetActive( true );
        }
    }
    
    public void EnableItem() {
        _icon.height = ICON_FOCUS_SIZE;
        _icon.width = ICON_FOCUS_SIZE;
        _titleLabel.text = _title;
        _descrptionLabel.text = _description;
        _priceLabel.text = _price.ToString();
        SetSelectBuyButton();
    }
    
    public void DisableItem() {
        _icon.height = ICON_SIZE;
        _icon.width = ICON_SIZE;
    }
    
    void Awake() {
        _icon = GetComponent<UISprite>();
    }
    
    void OnEnable() {
        if ( DataManager.Instance.GameSettings.Get<int>("SelectedSkin", 0) == (int)_skin ) {
            _selectedIcon.SetActive( true );
        }
    }
}
