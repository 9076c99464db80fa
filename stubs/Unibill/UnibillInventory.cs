// Stand-in for Unibill's inventory asset (unibillInventory.json) and the store's prices: the game's purchasable items.
internal static class UnibillInventory
{
    /// <summary>
    /// Prices are fixed here; Unibill gets localized prices from the store.
    /// </summary>
    internal static PurchasableItem[] CreateItems()
    {
        return new PurchasableItem[]
        {
            new PurchasableItem("com.bungeemummy.scarabs.small", "$0.99"),
            new PurchasableItem("com.bungeemummy.scarabs.medium", "$1.99"),
            new PurchasableItem("com.bungeemummy.scarabs.large", "$4.99")
        };
    }
}
