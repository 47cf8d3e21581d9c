/*
 * Declares in-app purchase calls for three Android stores, grouped in pairs. Each order call takes
 * a hard-currency shop item id and returns that store's own order output type. Each verify call
 * sends a purchase token and SKU and returns only a status.
 */
using System.Collections;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Markets;

namespace Sysavan.WebApi
{
    public interface IMarketApi
    {
        IEnumerator AndroidBazaarOrder(int hardCurrencyShopItemId, System.Action<HttpResponse<AndroidBazzarOrderApiOutput>> callback);
        IEnumerator AndroidIranAppsOrder(int hardCurrencyShopItemId, System.Action<HttpResponse<AndroidIranAppsOrderApiOutput>> callback);
        IEnumerator AndroidMyketOrder(int hardCurrencyShopItemId, System.Action<HttpResponse<AndroidMyketOrderApiOutput>> callback);
        IEnumerator VerifyAndroidBazaarOrder(string purchaseToken, string sku, System.Action<HttpResponse> callback);
        IEnumerator VerifyAndroidIranAppsOrder(string purchaseToken, string sku, System.Action<HttpResponse> callback);
        IEnumerator VerifyAndroidMyketOrder(string purchaseToken, string sku, System.Action<HttpResponse> callback);
    }
}
