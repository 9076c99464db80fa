// Stand-in for Unibill: PurchaseType.
public enum PurchaseType
{
    Consumable,
    NonConsumable,
    Subscription
}
