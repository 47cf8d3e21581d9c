/*
 * Entity holding a single nullable time value, null until assigned.
 */
using System;

namespace Sysavan.Domain.Ads
{
    public class AdsWatchedTime : Entity
    {
        public DateTime? time { get; set; }
    }
}
