/*
 * Factory that wraps a request in either a payload-typed response or a plain response, passing
 * each the shared JSON service. All parsing happens inside the response constructors, so it is
 * meant to receive a request that has already finished.
 */
using Sysavan.Core.Json;
using UnityEngine.Networking;

namespace Sysavan.WebApi.Infrastructure
{
    public class HttpResponseHandler : IHttpResponseHandler
    {
        private readonly IJsonService _jsonService;

        public HttpResponseHandler(IJsonService jsonService)
        {
            _jsonService = jsonService;
        }

        public HttpResponse<TPayload> Handle<TPayload>(UnityWebRequest request)
        {
            return new HttpResponse<TPayload>(_jsonService, request);
        }

        public HttpResponse Handle(UnityWebRequest request)
        {
            return new HttpResponse(_jsonService, request);
        }
    }
}
