/*
 * Non-generic response whose JSON body is read as a plain Result, which has a code and message but
 * no payload.
 */
using Sysavan.Core.Json;
using UnityEngine.Networking;

namespace Sysavan.WebApi.Infrastructure
{
    public class HttpResponse : HttpResponseBase<Result>
    {
        public HttpResponse(IJsonService jsonService, UnityWebRequest connection)
            : base (jsonService, connection)
        { }
    }
}
