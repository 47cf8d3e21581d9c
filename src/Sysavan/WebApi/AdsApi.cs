/*
 * Sends ad-related events to the server as Unity coroutines. Each method builds a POST under
 * "Ads/" and stores it with the pending-request service. It then yields until the request
 * finishes, calls DeleteIfRequestSucceeded and passes the response handler's result to the
 * callback.
 */
using System;
using System.Collections;
using Sysavan.Core.Json;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Ads;
using UnityEngine.Networking;

namespace Sysavan.WebApi
{
public class AdsApi : IAdsApi
{
    readonly IHttpRequest _httpRequest;
    readonly IHttpResponseHandler _httpResponseHandler;
    readonly IJsonService _jsonService;
    readonly IPendingRequestService _pendingRequestService;
    readonly IUrlService _urlService;

    public AdsApi(
        IHttpRequest httpRequest,
        IUrlService urlService,
        IJsonService jsonService,
        IHttpResponseHandler httpResponseHandler,
        IPendingRequestService pendingRequestService)
    {
        _httpRequest = httpRequest;
        _urlService = urlService;
        _jsonService = jsonService;
        _httpResponseHandler = httpResponseHandler;
        _pendingRequestService = pendingRequestService;
    }

    public IEnumerator MarkAdAsSeen(Action<HttpResponse<MarkAdAsSeenApiOutput>> callback)
    {
        // The body is a single space rather than serialized JSON, so the JSON service is not used
        // in this call; the result is typed as MarkAdAsSeenApiOutput.
        UnityWebRequest request = _httpRequest.Post(_urlService.CreateUrl("Ads/SeenVideo"), " ");
        _pendingRequestService.Store(request);
        yield return request.SendWebRequest();
        _pendingRequestService.DeleteIfRequestSucceeded(request);

        callback(_httpResponseHandler.Handle<MarkAdAsSeenApiOutput>(request));
    }

    public IEnumerator Tapsell(string suggestionId, Action<HttpResponse> callback)
    {
        // Posts the caller's suggestion id inside TapsellApiInput, and the callback receives the
        // untyped HttpResponse.
        string json = _jsonService.Serialize(new TapsellApiInput { suggestionId = suggestionId });

        UnityWebRequest request = _httpRequest.Post(_urlService.CreateUrl("Ads/Tapsell"), json);

        _pendingRequestService.Store(request);
        yield return request.SendWebRequest();
        _pendingRequestService.DeleteIfRequestSucceeded(request);

        callback(_httpResponseHandler.Handle(request));
    }
}
}
