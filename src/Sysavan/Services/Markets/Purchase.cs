/*
 * Plain data holders for one store product listing (`SkuInfo`) and one purchase record
 * (`Purchase`). The setters are internal, so only code in this assembly fills the properties and
 * everything else reads them. Each `ToString` joins the labelled fields into one line for logging,
 * and a null field shows as empty text because string concatenation treats null as empty.
 */
using System;

namespace Sysavan.Services.Markets
{
    public class SkuInfo
    {
        public string description { get; internal set; }

        public string price { get; internal set; }

        public string productId { get; internal set; }

        public string title { get; internal set; }

        public string type { get; internal set; }

        public override String ToString()
        {
            return "<SkuInfo> title: " +
                   title +
                   ", price: " +
                   price +
                   ", type: " +
                   type +
                   ", description: " +
                   description +
                   ", productId: " +
                   productId;
        }
    }

    public class Purchase
    {
        public string developerPayload { get; internal set; }

        public string orderId { get; internal set; }

        public string originalJson { get; internal set; }

        public string packageName { get; internal set; }

        public string productId { get; internal set; }

        public PurchaseState purchaseState { get; internal set; }

        public long purchaseTime { get; internal set; }

        public string purchaseToken { get; internal set; }

        public string signature { get; internal set; }

        public string type { get; internal set; }

        /// <summary>
        /// Leaves out `originalJson`, `packageName`, `signature` and `type`, so these never show up
        /// in the logged text.
        /// </summary>
        public override String ToString()
        {
            return "<Purchase> productId: " +
                   productId +
                   ", orderId: " +
                   orderId +
                   ", purchaseState: " +
                   purchaseState +
                   ", purchaseTime: " +
                   purchaseTime +
                   ", purchaseToken: " +
                   purchaseToken +
                   ", developerPayload: " +
                   developerPayload;
        }
    }
}
