/*
 * Declares ad bookkeeping: two nullable times for watched and next valid ads, of which only the
 * second is settable, a cache clear, and two iterator calls that report through ServiceResponse
 * callbacks.
 */
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Ads;
using System;
using System.Collections;

namespace Sysavan.Services
{
    public interface IAdsService
    {
        DateTime? adsWatchedTime { get; }
        DateTime? nextAdValidTime { get; set; }

        void ClearCache();
        IEnumerator MarkAdAsSeen(Action<ServiceResponse<MarkAdAsSeenServiceOutput>> callback);
        IEnumerator Tapsell(string suggestionId, Action<ServiceResponse> callback);
    }
}
