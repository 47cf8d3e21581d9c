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
}
