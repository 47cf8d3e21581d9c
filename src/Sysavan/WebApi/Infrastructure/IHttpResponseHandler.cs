/*
 * Declares conversion of a UnityWebRequest into an HttpResponse, either with or without a typed
 * payload.
 */
using UnityEngine.Networking;

namespace Sysavan.WebApi.Infrastructure
{
    public interface IHttpResponseHandler
    {
        HttpResponse<TPayload> Handle<TPayload>(UnityWebRequest request);
        HttpResponse Handle(UnityWebRequest request);
    }
}
