// Stand-in for Unibill: Unibiller (purchases answer unpaid unless a test calls the stand-in-only ApproveNextPurchase).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// BillingPlatform is always GooglePlay, and Initialise reports SUCCESS at once from the fixed
/// UnibillInventory list, with no store connection.
/// </summary>
public class Unibiller
{
    public static event Action<UnibillState> onBillingReady;
    public static event Action<PurchasableItem> onPurchaseComplete;
    public static event Action<PurchasableItem> onPurchaseFailed;

    private static PurchasableItem[] _items = new PurchasableItem[0];
    private static readonly Dictionary<string, int> _purchaseCounts = new Dictionary<string, int>();
    private static bool _initialised;
    private static int _approvedPurchases;

    public static Unibill.Impl.BillingPlatform BillingPlatform
    {
        get { return Unibill.Impl.BillingPlatform.GooglePlay; }
    }

    public static void Initialise()
    {
        _items = UnibillInventory.CreateItems();
        _initialised = true;
        if (onBillingReady != null)
            onBillingReady(UnibillState.SUCCESS);
    }

    public static PurchasableItem GetPurchasableItemById(string id)
    {
        return _items.FirstOrDefault(item => item.Id == id);
    }

    public static void initiatePurchase(string purchasableId)
    {
        var item = GetPurchasableItemById(purchasableId);
        if (item == null)
        {
            Debug.LogError(string.Format("Unibill: Unknown purchasable item: {0}", purchasableId));
            return;
        }
        initiatePurchase(item);
    }

    public static void initiatePurchase(PurchasableItem item)
    {
        if (!_initialised)
        {
            Debug.LogError("Unibill: Unibiller not yet initialised!");
            return;
        }

        if (_approvedPurchases > 0)
        {
            _approvedPurchases--;
            int count;
            _purchaseCounts.TryGetValue(item.Id, out count);
            _purchaseCounts[item.Id] = count + 1;
            if (onPurchaseComplete != null)
                onPurchaseComplete(item);
        }
        else if (onPurchaseFailed != null)
        {
            onPurchaseFailed(item);
        }
    }

    public static void ApproveNextPurchase()
    {
        _approvedPurchases++;
    }

    public static void ResetStandIn()
    {
        onBillingReady = null;
        onPurchaseComplete = null;
        onPurchaseFailed = null;
        _items = new PurchasableItem[0];
        _purchaseCounts.Clear();
        _initialised = false;
        _approvedPurchases = 0;
    }
}
