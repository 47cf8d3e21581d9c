// Stand-in for the Myket in-app billing plug-in (MyketPlugin): billing is supported but nothing is paid; answers arrive in the player loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace MyketPlugin
{
    public class MyketPurchase
    {
        public enum MyketPurchaseState { Purchased, Canceled, Refunded }

        public string PackageName { get; private set; }
        public string OrderId { get; private set; }
        public string ProductId { get; private set; }
        public string DeveloperPayload { get; private set; }
        public long PurchaseTime { get; private set; }
        public MyketPurchaseState PurchaseState { get; private set; }
        public string PurchaseToken { get; private set; }
        public string Signature { get; private set; }
        public string OriginalJson { get; private set; }

        internal MyketPurchase(string productId, string developerPayload)
        {
            PackageName = Application.identifier;
            OrderId = "MKT." + Guid.NewGuid().ToString("N").Substring(0, 20);
            ProductId = productId;
            DeveloperPayload = developerPayload ?? "";
            PurchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            PurchaseState = MyketPurchaseState.Purchased;
            PurchaseToken = Guid.NewGuid().ToString("N");
            // Every purchase here gets an empty signature, while the Myket store signs each
            // purchase's JSON so it can be checked against the app's public key.
            Signature = "";
            OriginalJson = JsonSerializer.Serialize(new
            {
                orderId = OrderId, packageName = PackageName, productId = ProductId, purchaseTime = PurchaseTime,
                purchaseState = (int)PurchaseState, developerPayload = DeveloperPayload, purchaseToken = PurchaseToken
            });
        }
    }

    public class MyketSkuInfo
    {
        public string Title { get; private set; }
        public string Price { get; private set; }
        public string Type { get; private set; }
        public string Description { get; private set; }
        public string ProductId { get; private set; }
    }

    public class IABEventManager : MonoBehaviour
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<MyketPurchase>, List<MyketSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<MyketPurchase> purchaseSucceededEvent;
        public static event Action<string> purchaseFailedEvent;
        public static event Action<MyketPurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        static IABEventManager _instance;
        static readonly Queue<Action> _pending = new Queue<Action>();

        internal static void Post(Action raise)
        {
            _pending.Enqueue(raise);
            if (_instance) return;
            var go = new GameObject("IABEventManager");
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<IABEventManager>();
        }

        void Update()
        {
            while (_pending.Count > 0) _pending.Dequeue()();
        }

        internal static void BillingSupported() => billingSupportedEvent?.Invoke();
        internal static void BillingNotSupported(string error) => billingNotSupportedEvent?.Invoke(error);
        internal static void QueryInventorySucceeded(List<MyketPurchase> purchases, List<MyketSkuInfo> skus) => queryInventorySucceededEvent?.Invoke(purchases, skus);
        internal static void PurchaseSucceeded(MyketPurchase purchase) => purchaseSucceededEvent?.Invoke(purchase);
        internal static void PurchaseFailed(string error) => purchaseFailedEvent?.Invoke(error);
        internal static void ConsumePurchaseSucceeded(MyketPurchase purchase) => consumePurchaseSucceededEvent?.Invoke(purchase);
        internal static void ConsumePurchaseFailed(string error) => consumePurchaseFailedEvent?.Invoke(error);
    }

    public class MyketIAB
    {
        static readonly List<MyketPurchase> _owned = new List<MyketPurchase>();
        static readonly Dictionary<string, string> _requestedPayloads = new Dictionary<string, string>();
        static bool _logging, _bound;

        public static void enableLogging(bool shouldLog) => _logging = shouldLog;

        public static void init(string publicKey)
        {
            Log("init");
            _bound = true;
            IABEventManager.Post(IABEventManager.BillingSupported);
        }

        public static void unbindService()
        {
            Log("unbindService");
            _bound = false;
        }

        public static void queryInventory(string[] skus)
        {
            Log("queryInventory");
            var purchases = _owned.ToList();
            // The requested skus are ignored here: the inventory lists every purchase held in this
            // stub and never any product details, unlike the Myket plug-in, which reports details
            // for the products asked for.
            IABEventManager.Post(() => IABEventManager.QueryInventorySucceeded(purchases, new List<MyketSkuInfo>()));
        }

        public static void purchaseProduct(string sku) => purchaseProduct(sku, "");

        public static void purchaseProduct(string sku, string developerPayload)
        {
            Log("purchaseProduct " + sku);
            _requestedPayloads[sku] = developerPayload;
            IABEventManager.Post(() => IABEventManager.PurchaseFailed(_bound
                ? "User canceled. The purchase of " + sku + " was not paid."
                : "Billing service is not bound."));
        }

        public static void consumeProduct(string sku)
        {
            Log("consumeProduct " + sku);
            var purchase = _owned.FirstOrDefault(p => p.ProductId == sku);
            if (purchase != null) _owned.Remove(purchase);
            IABEventManager.Post(() =>
            {
                if (purchase != null) IABEventManager.ConsumePurchaseSucceeded(purchase);
                else IABEventManager.ConsumePurchaseFailed("Item not owned: " + sku);
            });
        }

        public static void consumeProducts(string[] skus)
        {
            foreach (var sku in skus) consumeProduct(sku);
        }

        // Stand-in only: the store reports that the user paid for productId (payload: as given, else that of the last purchaseProduct call).
        public static MyketPurchase CompletePurchaseForTest(string productId, string developerPayload = null)
        {
            if (developerPayload == null) _requestedPayloads.TryGetValue(productId, out developerPayload);
            var purchase = new MyketPurchase(productId, developerPayload);
            _owned.Add(purchase);
            IABEventManager.Post(() => IABEventManager.PurchaseSucceeded(purchase));
            return purchase;
        }

        static void Log(string message)
        {
            if (_logging) Debug.Log("MyketIAB: " + message);
        }
    }
}
