/*
 * Declares one coroutine call that claims the daily reward and returns no payload.
 */
using System.Collections;
using Sysavan.WebApi.Infrastructure;

namespace Sysavan.WebApi
{
    public interface IDailyRewardsApi
    {
        IEnumerator Claim(System.Action<HttpResponse> callback);
    }
}
