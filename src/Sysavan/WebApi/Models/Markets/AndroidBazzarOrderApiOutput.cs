/*
 * Order reply carrying the product sku and a developer payload string.
 */
namespace Sysavan.WebApi.Models.Markets
{
    public class AndroidBazzarOrderApiOutput
    {
        public string developerPayload { get; set; }
        public string sku { get; set; }
    }
}
