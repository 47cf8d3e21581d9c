/*
 * Holds an order's sku together with its developer payload string.
 */
namespace Sysavan.Services.Models.Market
{
    public class OrderServiceOutput
    {
        public string developerPayload { get; set; }
        public string sku { get; set; }
    }
}
