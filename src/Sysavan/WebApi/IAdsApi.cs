/*
 * Declares ad calls run as coroutines; MarkAdAsSeen returns a payload, and Tapsell returns only a
 * status for the given suggestion id.
 */
using System.Collections;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Ads;

namespace Sysavan.WebApi
{
    public interface IAdsApi
    {
        IEnumerator MarkAdAsSeen(System.Action<HttpResponse<MarkAdAsSeenApiOutput>> callback);
        IEnumerator Tapsell(string suggestionId, System.Action<HttpResponse> callback);
    }
}
