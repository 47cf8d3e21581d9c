/*
 * Claims the daily reward as a coroutine with a POST to "Rewards/ClaimDailyReward", then passes
 * the response handler's result to the callback.
 */
using System;
using System.Collections;
using Sysavan.WebApi.Infrastructure;
using UnityEngine.Networking;

namespace Sysavan.WebApi
{
public class DailyRewardsApi : IDailyRewardsApi
{
    readonly IHttpRequest _httpRequest;
    readonly IHttpResponseHandler _httpResponseHandler;
    readonly IUrlService _urlService;

    public DailyRewardsApi(
        IHttpRequest httpRequest,
        IUrlService urlService,
        IHttpResponseHandler httpResponseHandler)
    {
        _httpRequest = httpRequest;
        _urlService = urlService;
        _httpResponseHandler = httpResponseHandler;
    }

    public IEnumerator Claim(Action<HttpResponse> callback)
    {
        // The body is a single space, and the request is never tracked because this class takes no
        // pending-request service.
        UnityWebRequest request = _httpRequest.Post(_urlService.CreateUrl("Rewards/ClaimDailyReward"), " ");
        yield return request.SendWebRequest();

        callback(_httpResponseHandler.Handle(request));
    }
}
}
