/*
 * Wraps in-app billing and the matching server calls. Initialize reports through one of two
 * callbacks whether billing is supported. Purchase, consume and inventory queries take callbacks
 * only and report either success data or a failure string. Order and VerifyOrder instead return
 * enumerators and answer with a ServiceResponse. Order takes a hard-currency shop item id, and
 * VerifyOrder takes a purchase token with its sku. The initialized flag and UnbindService are also
 * exposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Market;

namespace Sysavan.Services.Markets
{
    public interface IMarketService
    {
        bool initialized { get; }
        void ConsumeProduct(string sku, Action<Purchase> onConsumePurchaseSucceeded, Action<string> onConsumePurchaseFailed);
        void ConsumeProducts(string[] skus, Action<Purchase> onConsumePurchaseSucceeded, Action<string> onConsumePurchaseFailed);
        void Initialize(Action onBillingSupported, Action<string> onBillingNotSupported);
        IEnumerator Order(int hardCurrencyShopItemId, Action<ServiceResponse<OrderServiceOutput>> callback);
        void PurchaseProduct(string sku, string developerPayload, Action<Purchase> onPurchaseSucceeded, Action<string> onPurchaseFailed);
        void QueryInventory(string[] skus, Action<List<Purchase>, List<SkuInfo>> onQueryInventorySucceeded, Action<string> onQueryInventoryFailed);
        void ShowReviewDialogBox();
        void UnbindService();
        IEnumerator VerifyOrder(string purchaseToken, string sku, Action<ServiceResponse> callback);
    }
}
