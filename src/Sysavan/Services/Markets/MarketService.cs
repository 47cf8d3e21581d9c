/*
 * Abstract base for a store billing service, run as a Unity component and bound to the
 * `IMarketService` interface. Zenject fills the market API, response handler and reachability
 * checker through `InjectServices`. Each public request method in the base only saves the caller's
 * success and failure callbacks in fields. Overriding classes do the store work and report back
 * through the protected `On*` methods, which log when `logging` is set and invoke whichever
 * callback was saved last. `Initialize` must run first so that `BindEvents` hooks the store, and
 * `UnbindService` undoes that through `UnbindEvents`.
 */
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Market;
using Sysavan.WebApi;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Sysavan.Services.Markets
{
    public abstract class MarketService : MonoBehaviour, IMarketService
    {
        /// <summary>
        /// Public field, so Unity serializes it and shows it in the inspector. It turns on the
        /// Debug.Log line in each `On*` handler except `OnQueryInventorySucceeded`.
        /// </summary>
        public bool logging = false;

        /// <summary>
        /// Set by `InjectServices` and protected so that overriding classes can reach it.
        /// </summary>
        protected InternetReachabilityChecker _internetReachabilityChecker;

        protected IMarketApi _marketApi;

        protected IServiceResponseHandler _serviceResponseHandler;

        /// <summary>
        /// Each callback field holds only the latest request's delegate. A second request of the
        /// same kind replaces the first one's pair, so overlapping requests share the later
        /// callbacks.
        /// </summary>
        private Action<string> onBillingNotSupported;

        private Action onBillingSupported;

        private Action<string> onConsumePurchaseFailed;

        private Action<Purchase> onConsumePurchaseSucceeded;

        private Action<string> onPurchaseFailed;

        private Action<Purchase> onPurchaseSucceeded;

        private Action<string> onQueryInventoryFailed;

        private Action<List<Purchase>, List<SkuInfo>> onQueryInventorySucceeded;

        /// <summary>
        /// Only `OnBillingSupported` sets this, to true. Nothing in this class sets it back to
        /// false, not even `OnBillingNotSupported` or `UnbindService`.
        /// </summary>
        public bool initialized { get; private set; }

        /// <summary>
        /// Zenject calls this method for method injection because of `[Inject]`. The fields stay
        /// null until it has run.
        /// </summary>
        [Inject]
        public void InjectServices(IMarketApi marketApi,
                                              IServiceResponseHandler serviceResponseHandler,
                                              InternetReachabilityChecker internetReachabilityChecker)
        {
            _marketApi = marketApi;
            _serviceResponseHandler = serviceResponseHandler;
            _internetReachabilityChecker = internetReachabilityChecker;
        }

        /// <summary>
        /// The base version ignores `sku` and only records the callbacks. An override that skips
        /// the base call leaves them unset, so the `On*` handlers drop the result through their
        /// null-conditional invoke.
        /// </summary>
        public virtual void ConsumeProduct(string sku, Action<Purchase> onConsumePurchaseSucceeded,
            Action<string> onConsumePurchaseFailed)
        {
            this.onConsumePurchaseSucceeded = onConsumePurchaseSucceeded;
            this.onConsumePurchaseFailed = onConsumePurchaseFailed;
        }

        /// <summary>
        /// Uses the same callback fields as `ConsumeProduct`, so calling either one replaces the
        /// callbacks of a pending call to the other.
        /// </summary>
        public virtual void ConsumeProducts(string[] skus, Action<Purchase> onConsumePurchaseSucceeded,
            Action<string> onConsumePurchaseFailed)
        {
            this.onConsumePurchaseSucceeded = onConsumePurchaseSucceeded;
            this.onConsumePurchaseFailed = onConsumePurchaseFailed;
        }

        /// <summary>
        /// The callbacks are stored before `BindEvents` runs. If the override reports support
        /// synchronously while binding, the callback is already in place instead of being skipped
        /// as null.
        /// </summary>
        public virtual void Initialize(Action onBillingSupported, Action<string> onBillingNotSupported)
        {
            this.onBillingNotSupported = onBillingNotSupported;
            this.onBillingSupported = onBillingSupported;

            BindEvents();
        }

        public virtual void PurchaseProduct(string sku, string developerPayload, Action<Purchase> onPurchaseSucceeded,
            Action<string> onPurchaseFailed)
        {
            this.onPurchaseFailed = onPurchaseFailed;
            this.onPurchaseSucceeded = onPurchaseSucceeded;
        }

        public virtual void QueryInventory(string[] skus, Action<List<Purchase>, List<SkuInfo>> onQueryInventorySucceeded,
            Action<string> onQueryInventoryFailed)
        {
            this.onQueryInventoryFailed = onQueryInventoryFailed;
            this.onQueryInventorySucceeded = onQueryInventorySucceeded;
        }

        /// <summary>
        /// Only unhooks the store events through `UnbindEvents`. The stored callbacks and
        /// `initialized` keep their values.
        /// </summary>
        public virtual void UnbindService()
        {
            UnbindEvents();
        }

        public abstract void ShowReviewDialogBox();

        /// <summary>
        /// Hook for overriding classes to subscribe to the store. Only `Initialize` calls it.
        /// </summary>
        protected abstract void BindEvents();

        protected abstract void UnbindEvents();

        /// <summary>
        /// Reports the error without touching `initialized`, so a service that was supported
        /// earlier stays marked initialized.
        /// </summary>
        protected void OnBillingNotSupported(string error)
        {
            if (logging)
                Debug.Log("OnBillingNotSupported: " + error);

            onBillingNotSupported?.Invoke(error);
        }

        protected void OnBillingSupported()
        {
            // Set before the callback runs, so code inside the callback already sees `initialized`
            // as true.
            initialized = true;

            if (logging)
                Debug.Log("OnBillingSupported");

            onBillingSupported?.Invoke();
        }

        protected void OnConsumePurchaseFailed(string error)
        {
            if (logging)
                Debug.Log("OnConsumePurchaseFailed: " + error);

            onConsumePurchaseFailed?.Invoke(error);
        }

        /// <summary>
        /// When logging is on, this reads `purchase.productId`, so a null purchase would throw
        /// before the callback runs. With logging off, a null purchase is passed straight through.
        /// </summary>
        protected void OnConsumePurchaseSucceeded(Purchase purchase)
        {
            if (logging)
                Debug.Log("OnConsumePurchaseSucceeded with prodouctId: " + purchase.productId);

            onConsumePurchaseSucceeded?.Invoke(purchase);
        }

        protected void OnPurchaseFailed(string error)
        {
            if (logging)
                Debug.Log("OnPurchaseFailed: " + error);

            onPurchaseFailed?.Invoke(error);
        }

        protected void OnPurchaseSucceeded(Purchase purchase)
        {
            if (logging)
                Debug.Log("OnPurchaseSucceeded with prodouctId: " + purchase.productId);

            onPurchaseSucceeded?.Invoke(purchase);
        }

        protected void OnQueryInventoryFailed(string error)
        {
            if (logging)
                Debug.Log("QueryInventoryFailed: " + error);

            onQueryInventoryFailed?.Invoke(error);
        }

        /// <summary>
        /// Unlike the other handlers, this one does not log, even when `logging` is set.
        /// </summary>
        protected void OnQueryInventorySucceeded(List<Purchase> purchases, List<SkuInfo> skus)
        {
            onQueryInventorySucceeded?.Invoke(purchases, skus);
        }

        /// <summary>
        /// Returns an `IEnumerator` so it can run as a Unity coroutine. The outcome reaches the
        /// caller only through `callback`, not through a return value.
        /// </summary>
        public abstract IEnumerator Order(int hardCurrencyShopItemId, Action<ServiceResponse<OrderServiceOutput>> callback);

        public abstract IEnumerator VerifyOrder(string purchaseToken, string sku, Action<ServiceResponse> callback);
    }
}
