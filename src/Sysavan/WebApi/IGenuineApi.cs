/*
 * Declares one coroutine call that sends a GenuineError for a device id and returns a
 * GenuineApiOutput payload.
 */
using System.Collections;
using Sysavan.Domain.Genuines;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Genuines;

namespace Sysavan.WebApi
{
    public interface IGenuineApi
    {
        IEnumerator SubmitError(string deviceId, GenuineError error, System.Action<HttpResponse<GenuineApiOutput>> callback);
    }
}
