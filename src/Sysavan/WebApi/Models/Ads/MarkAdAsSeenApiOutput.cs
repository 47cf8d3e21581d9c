/*
 * Output model holding the next valid time as a DateTime.
 */
using System;

namespace Sysavan.WebApi.Models.Ads
{
    public class MarkAdAsSeenApiOutput
    {
        public DateTime nextValidTime { get; set; }
    }
}
