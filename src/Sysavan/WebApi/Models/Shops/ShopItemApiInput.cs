/*
 * Request body naming one shop item by its id.
 */
namespace Sysavan.WebApi.Models.Shops
{
    public class ShopItemApiInput
    {
        public int shopItemId { get; set; }
    }
}
