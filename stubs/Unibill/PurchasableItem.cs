// Stand-in for Unibill: PurchasableItem.
public class PurchasableItem
{
    public PurchasableItem(string id, PurchaseType purchaseType, string name, string description, decimal localizedPrice, string localizedPriceString)
    {
        Id = id;
        PurchaseType = purchaseType;
        this.name = name;
        this.description = description;
        this.localizedPrice = localizedPrice;
        this.localizedPriceString = localizedPriceString;
    }

    public string Id { get; private set; }

    public PurchaseType PurchaseType { get; private set; }

    public string name { get; private set; }

    public string description { get; private set; }

    public decimal localizedPrice { get; private set; }

    public string localizedPriceString { get; private set; }

    public string localizedTitle
    {
        get { return name; }
    }

    public string localizedDescription
    {
        get { return description; }
    }
}
