/*
 * Carries one timestamp, `nextValidTime`, as a service result.
 */
using System;

namespace Sysavan.Services.Models.Ads
{
    public class MarkAdAsSeenServiceOutput
    {
        public DateTime nextValidTime { get; set; }
    }
}
