/*
 * Entity pairing a Shop snapshot with its modifiedDate.
 */
using System;

namespace Sysavan.Domain.Shops
{
    public class ShopCache: Entity
    {
        public DateTime modifiedDate { get; set; }
        public Shop shop { get; set; }
    }
}
