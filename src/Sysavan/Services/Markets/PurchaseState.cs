/*
 * Purchase outcome codes, with Purchased as zero and so the default value.
 */
namespace Sysavan.Services.Markets
{
    public enum PurchaseState
    {
        Purchased = 0,
        Canceled = 1,
        Refunded = 2
    }
}
