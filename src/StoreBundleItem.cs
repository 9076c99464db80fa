/*
 * Shows a scarab bundle's amount and local price when enabled, and handles buying it. A buy click
 * starts a connection check and, at the same time, asks the user to confirm. The two flags pass
 * the check's result to the confirm handler. If the check has already finished, it buys at once;
 * otherwise it waits one frame at a time behind an activity indicator until a callback reports
 * back. It buys only if a connection was found.
 */
using UnityEngine;
using System.Collections;

public class StoreBundleItem : MonoBehaviour {

    /// <summary>
    /// Amount label format, so a bundle giving 500 scarabs reads "+500".
    /// </summary>
    private const string SCARAB_AMOUNT = "+{0}";
    public BillingManager.PurchasableItems _sellingItem;
    
    public UILabel _name;
    public UILabel _scarabAmountLabel;
    public UILabel _priceLabel;
    
    private bool _hasInternetConnection;
    /// <summary>
    /// True from a buy click until either connection callback runs.
    /// </summary>
    private bool _isWaitingForConnection;
    
    public void OnBuyButtonClick() {
        // Set before the check starts, so a callback that fires inside CheckConnection is not
        // overwritten back to waiting.
        _isWaitingForConnection = true;
        DataManager.Instance.CheckConnection(OnConnectionAvailable, OnConnectionUnavailable);
        // Choosing No passes a null handler, so nothing is bought, though the check still finishes
        // and sets both flags.
        GameManager.Instance.UIContoller.ShowDialog( "Bungee Mummy", string.Format("Are you sure you want to buy {0} Scarabs?", BillingManager.Instance.GetScarabAmountToGive(_sellingItem)), "Yes", "No", false, OnPurchaseConfirm, null);
    }
    
    private IEnumerator WaitForConnectionCheck() {
        GameManager.Instance.UIContoller.ShowActivityIndicator();
        while(_isWaitingForConnection){
            yield return new WaitForEndOfFrame();
        }
        GameManager.Instance.UIContoller.HideActivityIndicator();
        
        DoPurchase();
    }
    
    private void DoPurchase() {
        if ( _hasInternetConnection ) {
            BillingManager.Instance.BuyItem( _sellingItem );
        } else {
            GameManager.Instance.UIContoller.ShowDialog(  "Bungee Mummy", 
                                        "You need to connect to the internet to buy Scarabs. Connect to WiFi, or Mobile Data and retry.", "Ok", string.Empty, false, null, null );
        }
    }

    void OnEnable() {
        _scarabAmountLabel.text = string.Format( SCARAB_AMOUNT, BillingManager.Instance.GetScarabAmountToGive( _sellingItem ) );
        _priceLabel.text = BillingManager.Instance.GetItemLocalPrice( _sellingItem );
    }
    
    private void OnPurchaseConfirm() {
        if ( _isWaitingForConnection ) {
            StartCoroutine( WaitForConnectionCheck() );
        } else {
            DoPurchase();
        }
    }
    
    private void OnConnectionAvailable() {
        _hasInternetConnection = true;
        _isWaitingForConnection = false;
    }
    
    private void OnConnectionUnavailable() {
        _hasInternetConnection = false;
        _isWaitingForConnection = false;
    }
}
