/*
 * Binds the shared MarketService flow to the Myket in-app billing plugin. Each public billing call
 * first passes its callbacks to the base class and then starts the matching MyketIAB request. The
 * plugin answers through static IABEventManager events, which BindEvents routes to base handlers.
 * On the way, Myket purchase and SKU objects are converted to the app's Purchase and SkuInfo
 * models. Order and VerifyOrder are iterator calls to the market API for Myket. They fail at once
 * with a no-internet response when the device has no connection.
 */
using Sysavan.Services.Infrastructure;
using Sysavan.WebApi.Infrastructure;
using MyketPlugin;
using System.Collections;
using System.Linq;
using UnityEngine;
using static MyketPlugin.MyketPurchase;

namespace Sysavan.Services.Markets.Myket
{
    public class MyketMarketService : MarketService
    {
        /// <summary>
        /// This key is handed to MyketIAB.init during Initialize.
        /// </summary>
        private const string RSA = "YOUR_MYKET_RSA_PUBLIC_KEY";

        public override void ConsumeProduct(string sku, System.Action<Purchase> onConsumePurchaseSucceeded, System.Action<string> onConsumePurchaseFailed)
        {
            // The base method gets the callbacks before the plugin request is sent.
            // ConsumeProducts, Initialize, PurchaseProduct and QueryInventory keep the same order.
            base.ConsumeProduct(sku, onConsumePurchaseSucceeded, onConsumePurchaseFailed);

            MyketIAB.consumeProduct(sku);
        }

        public override void ConsumeProducts(string[] skus, System.Action<Purchase> onConsumePurchaseSucceeded, System.Action<string> onConsumePurchaseFailed)
        {
            base.ConsumeProducts(skus, onConsumePurchaseSucceeded, onConsumePurchaseFailed);

            MyketIAB.consumeProducts(skus);
        }

        public override void Initialize(System.Action onBillingSupported, System.Action<string> onBillingNotSupported)
        {
            base.Initialize(onBillingSupported, onBillingNotSupported);

            // Logging is set before init, so the chosen setting already applies to the plugin's
            // start-up.
            MyketIAB.enableLogging(logging);
            MyketIAB.init(RSA);
        }

        public override void PurchaseProduct(string sku, string developerPayload, System.Action<Purchase> onPurchaseSucceeded = null, System.Action<string> onPurchaseFailed = null)
        {
            base.PurchaseProduct(sku, developerPayload, onPurchaseSucceeded, onPurchaseFailed);

            // A null or empty payload uses the plugin overload without a payload, so an empty
            // string is never sent as one.
            if (string.IsNullOrEmpty(developerPayload))
                MyketIAB.purchaseProduct(sku);
            else
                MyketIAB.purchaseProduct(sku, developerPayload);
        }

        public override void QueryInventory(string[] skus, System.Action<System.Collections.Generic.List<Purchase>, System.Collections.Generic.List<SkuInfo>> onQueryInventorySucceeded = null, System.Action<string> onQueryInventoryFailed = null)
        {
            base.QueryInventory(skus, onQueryInventorySucceeded, onQueryInventoryFailed);

            MyketIAB.queryInventory(skus);
        }

        /// <summary>
        /// Opens the app's Myket comment page through a URL, with no plugin call.
        /// </summary>
        public override void ShowReviewDialogBox()
        {
            Application.OpenURL("myket://comment?id=com.jaltelio.sysavan");
        }

        /// <summary>
        /// The order is reversed compared with the other calls: the plugin is unbound first, then
        /// the base cleanup runs.
        /// </summary>
        public override void UnbindService()
        {
            MyketIAB.unbindService();

            base.UnbindService();
        }

        /// <summary>
        /// Each handler added here is removed in UnbindEvents. Keep the two lists matching, or a
        /// handler, and with it this instance, stays subscribed to the static IABEventManager
        /// events.
        /// </summary>
        protected override void BindEvents()
        {
            // Support, failure and error events go straight to the base handlers. Only success
            // events carry Myket objects, so they pass through the OnMyket wrappers for
            // conversion.
            IABEventManager.billingSupportedEvent += OnBillingSupported;
            IABEventManager.billingNotSupportedEvent += OnBillingNotSupported;
            IABEventManager.queryInventorySucceededEvent += OnMyketQueryInventorySucceeded;
            IABEventManager.queryInventoryFailedEvent += OnQueryInventoryFailed;
            IABEventManager.purchaseSucceededEvent += OnMyketPurchaseSucceeded;
            IABEventManager.purchaseFailedEvent += OnPurchaseFailed;
            IABEventManager.consumePurchaseSucceededEvent += OnMyketConsumePurchaseSucceeded;
            IABEventManager.consumePurchaseFailedEvent += OnConsumePurchaseFailed;
        }

        protected override void UnbindEvents()
        {
            IABEventManager.billingSupportedEvent -= OnBillingSupported;
            IABEventManager.billingNotSupportedEvent -= OnBillingNotSupported;
            IABEventManager.queryInventorySucceededEvent -= OnMyketQueryInventorySucceeded;
            IABEventManager.queryInventoryFailedEvent -= OnQueryInventoryFailed;
            IABEventManager.purchaseSucceededEvent -= OnMyketPurchaseSucceeded;
            IABEventManager.purchaseFailedEvent -= OnPurchaseFailed;
            IABEventManager.consumePurchaseSucceededEvent -= OnMyketConsumePurchaseSucceeded;
            IABEventManager.consumePurchaseFailedEvent -= OnConsumePurchaseFailed;
        }

        /// <summary>
        /// Copies the plugin purchase field by field, translating its purchase state through the
        /// local function below.
        /// </summary>
        private Purchase CreatePurchaseModel(MyketPurchase purchase)
        {
            return new()
            {
                developerPayload = purchase.DeveloperPayload,
                orderId = purchase.OrderId,
                originalJson = purchase.OriginalJson,
                packageName = purchase.PackageName,
                productId = purchase.ProductId,
                purchaseState = TranslateBazzarPurchaseState(purchase.PurchaseState),
                purchaseTime = purchase.PurchaseTime,
                purchaseToken = purchase.PurchaseToken,
                signature = purchase.Signature,
                type = purchase.Signature,
            };

            // Maps the three known Myket states. Any other value throws ArgumentException, which
            // escapes from the event handler that called CreatePurchaseModel.
            static PurchaseState TranslateBazzarPurchaseState(MyketPurchaseState purchaseState) => purchaseState switch
            {
                MyketPurchaseState.Purchased => PurchaseState.Purchased,
                MyketPurchaseState.Canceled => PurchaseState.Canceled,
                MyketPurchaseState.Refunded => PurchaseState.Refunded,
                _ => throw new System.ArgumentException("Undefined purchaseState"),
            };
        }

        /// <summary>
        /// Copies the five SKU fields straight across.
        /// </summary>
        private SkuInfo CreateSkuInfoModel(MyketSkuInfo skuInfo)
        {
            return new()
            {
                description = skuInfo.Description,
                price = skuInfo.Price,
                productId = skuInfo.ProductId,
                title = skuInfo.Title,
                type = skuInfo.Type,
            };
        }

        private void OnMyketConsumePurchaseSucceeded(MyketPurchase bazaarPurchase)
        {
            OnConsumePurchaseSucceeded(CreatePurchaseModel(bazaarPurchase));
        }

        private void OnMyketPurchaseSucceeded(MyketPurchase bazaarPurchase)
        {
            OnPurchaseSucceeded(CreatePurchaseModel(bazaarPurchase));
        }

        private void OnMyketQueryInventorySucceeded(System.Collections.Generic.List<MyketPurchase> bazaarPurchases, System.Collections.Generic.List<MyketSkuInfo> bazaarSkus)
        {
            // Converts each purchase and each SKU in list order, and passes both on as new lists.
            OnQueryInventorySucceeded(bazaarPurchases.Select(p => CreatePurchaseModel(p)).ToList(), bazaarSkus.Select(s => CreateSkuInfoModel(s)).ToList());
        }

        /// <summary>
        /// Reachability is checked first. Without a connection, the callback gets a no-internet
        /// response right away and no request is made.
        /// </summary>
        public override IEnumerator Order(int hardCurrencyShopItemId, System.Action<ServiceResponse<Models.Market.OrderServiceOutput>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse<Models.Market.OrderServiceOutput>().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _marketApi.AndroidMyketOrder(hardCurrencyShopItemId, apiResponse =>
            {
                // Output stays null when the API returned no payload. Otherwise it carries the
                // developer payload and SKU from the server.
                Models.Market.OrderServiceOutput output = null;
                if (apiResponse.payload != null)
                    output = new()
                    {
                        developerPayload = apiResponse.payload.developerPayload,
                        sku = apiResponse.payload.sku,
                    };

                callback(_serviceResponseHandler.Handle(apiResponse, output));
            });
        }

        /// <summary>
        /// Uses the same reachability guard as Order. The verification result carries no output,
        /// only status flags.
        /// </summary>
        public override IEnumerator VerifyOrder(string purchaseToken, string sku, System.Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _marketApi.VerifyAndroidMyketOrder(purchaseToken, sku, apiResponse =>
            {
                callback(_serviceResponseHandler.Handle(apiResponse));
            });
        }
    }
}
