/*
 * A lazily created singleton wrapping Unibill for three scarab bundles. Each enum value maps to a
 * store product ID and a scarab amount. A completed purchase is matched back to its enum value by
 * ID, credited to the inventory, saved locally and shown in every TotalScarabsUI on screen. Failed
 * purchases are logged and reported to the player in a dialog.
 */
using System;
using UnityEngine;

public class BillingManager
{
    public enum PurchasableItems
    {
        SmallScarabBundle,
        MediumScarabBundle,
        LargeScarabBundle
    }

    #region FIELDS
    private const string SMALL_SCARAB_BUNDLE_ID = "com.bungeemummy.scarabs.small";
    private const string MEDIUM_SCARAB_BUNDLE_ID = "com.bungeemummy.scarabs.medium";
    private const string LARGE_SCARAB_BUNDLE_ID = "com.bungeemummy.scarabs.large";

    private const int SMALL_SCARAB_BUNDLE_AMOUNT = 500;
    private const int MEDIUM_SCARAB_BUNDLE_AMOUNT = 1200;
    private const int LARGE_SCARAB_BUNDLE_AMOUNT = 3000;

    private static BillingManager _instance;
    #endregion

    #region PROPERTIES
    public static BillingManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new BillingManager();
            }

            return _instance;
        }
    }
    #endregion

    #region BILLING METHODS
    public void Init()
    {
        // The handlers are attached before Initialise is called, so no event raised once
        // initialising starts is missed.
        Unibiller.onBillingReady += OnBillingReady;
        Unibiller.onPurchaseComplete += OnPurchaseComplete;
        Unibiller.onPurchaseFailed += OnPurchaseFailed;

        Unibiller.Initialise();
    }

    public int GetScarabAmountToGive(PurchasableItems item)
    {
        switch (item)
        {
            case PurchasableItems.SmallScarabBundle:
                return SMALL_SCARAB_BUNDLE_AMOUNT;
            case PurchasableItems.MediumScarabBundle:
                return MEDIUM_SCARAB_BUNDLE_AMOUNT;
            case PurchasableItems.LargeScarabBundle:
                return LARGE_SCARAB_BUNDLE_AMOUNT;
        }

        // Values outside the three bundles give no scarabs.
        return 0;
    }

    public string GetItemLocalPrice(PurchasableItems item)
    {
        PurchasableItem purchasableItem = Unibiller.GetPurchasableItemById(GetItemId(item));

        // When Unibill has no item for the ID, the price is an empty string.
        if (purchasableItem == null)
            return string.Empty;

        return purchasableItem.localizedPriceString;
    }

    public void BuyItem(PurchasableItems item)
    {
        Unibiller.initiatePurchase(GetItemId(item));
    }

    private string GetItemId(PurchasableItems item)
    {
        switch (item)
        {
            case PurchasableItems.SmallScarabBundle:
                return SMALL_SCARAB_BUNDLE_ID;
            case PurchasableItems.MediumScarabBundle:
                return MEDIUM_SCARAB_BUNDLE_ID;
            case PurchasableItems.LargeScarabBundle:
                return LARGE_SCARAB_BUNDLE_ID;
        }

        // Returns an empty string for values outside the three bundles.
        return string.Empty;
    }

    private void UpdateScarabCount()
    {
        TotalScarabsUI[] scarabsInUI = UnityEngine.Object.FindObjectsOfType<TotalScarabsUI>();
        foreach (TotalScarabsUI scarabs in scarabsInUI)
        {
            scarabs.UpdateScarabsCount();
        }
    }
    #endregion

    #region EVENT HANDLERS
    private void OnBillingReady(UnibillState state)
    {
        if (state == UnibillState.CRITICAL_ERROR)
            Debug.LogError("BillingManager: Unibill failed to initialise!");
    }

    private void OnPurchaseComplete(PurchasableItem purchasableItem)
    {
        // Scans every enum value for the one whose ID equals the purchased item's ID. For example,
        // the medium bundle ID maps to MediumScarabBundle and credits 1200 scarabs.
        foreach (PurchasableItems item in Enum.GetValues(typeof(PurchasableItems)))
        {
            if (GetItemId(item) == purchasableItem.Id)
            {
                Debug.Log(string.Format("BillingManager: Purchase of {0} completed.", purchasableItem.Id));
                DataManager.Instance.Inventory.SetItemGained(InventoryDataManager.Items.Scarab, GetScarabAmountToGive(item));
                // Saving right after crediting keeps the scarabs on disk before anything else
                // runs. The on-screen counters are refreshed only after the inventory has changed.
                DataManager.Instance.SaveAllLocal();
                UpdateScarabCount();
                return;
            }
        }

        // This is reached only when no enum value's ID matches, and nothing is credited.
        Debug.LogError(string.Format("BillingManager: Unknown purchased item {0}!", purchasableItem.Id));
    }

    private void OnPurchaseFailed(PurchasableItem purchasableItem)
    {
        Debug.Log(string.Format("BillingManager: Purchase of {0} failed.", purchasableItem.Id));
        GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "The purchase was not completed, please try again later.", "Ok");
    }
    #endregion
}
