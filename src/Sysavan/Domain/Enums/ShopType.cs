/*
 * Six shop item categories numbered 0 to 5; the default is Pack.
 */
using Sysavan.Core.Attributes;

namespace Sysavan.Domain.Enums
{
    public enum ShopType
    {
        Pack,
        Coin,
        Energy,
        Avatar,
        Vip,
        ExperienceAccelerator
    }
}
