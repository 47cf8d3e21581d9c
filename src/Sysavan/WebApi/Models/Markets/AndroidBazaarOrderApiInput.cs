/*
 * Order request naming the hard-currency shop item to buy.
 */
namespace Sysavan.WebApi.Models.Markets
{
    public class AndroidBazaarOrderApiInput
    {
        public int hardCurrencyShopItemId { get; set; }
    }
}
