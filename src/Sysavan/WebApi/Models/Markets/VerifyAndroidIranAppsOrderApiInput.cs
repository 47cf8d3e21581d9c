/*
 * Verification request pairing a purchase token with its product sku.
 */
namespace Sysavan.WebApi.Models.Markets
{
    public class VerifyAndroidIranAppsOrderApiInput
    {
        public string purchaseToken { get; set; }
        public string sku { get; set; }
    }
}
