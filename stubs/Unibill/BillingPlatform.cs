// Stand-in for Unibill: Unibill.Impl.BillingPlatform.
namespace Unibill.Impl
{
    public enum BillingPlatform
    {
        GooglePlay,
        AmazonAppStore
    }
}
