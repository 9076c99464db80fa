// Stand-in for Unibill's inventory asset (unibillInventory.json) and the store's prices: the game's purchasable items.
internal static class UnibillInventory
{
    internal static PurchasableItem[] CreateItems()
    {
        return new PurchasableItem[]
        {
            new PurchasableItem("com.bungeemummy.scarabs.small", PurchaseType.Consumable, "Small Scarab Bundle", "500 Scarabs", 0.99m, "$0.99"),
            new PurchasableItem("com.bungeemummy.scarabs.medium", PurchaseType.Consumable, "Medium Scarab Bundle", "1200 Scarabs", 1.99m, "$1.99"),
            new PurchasableItem("com.bungeemummy.scarabs.large", PurchaseType.Consumable, "Large Scarab Bundle", "3000 Scarabs", 4.99m, "$4.99")
        };
    }
}
