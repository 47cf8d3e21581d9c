/*
 * Typed response that also exposes the envelope's model as payload.
 */
using Sysavan.Core.Json;
using UnityEngine.Networking;

namespace Sysavan.WebApi.Infrastructure
{
    public class HttpResponse<TPayload> : HttpResponseBase<Result<TPayload>>
    {
        public TPayload payload { get; private set; }

        public HttpResponse(IJsonService jsonService, UnityWebRequest connection)
            : base(jsonService, connection)
        {
            // result is null after a transport error or an empty body, so payload keeps its
            // default.
            if (result == null) { return; }

            payload = result.model;
        }
    }
}
