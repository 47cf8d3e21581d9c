/*
 * Calls the server's "Contents/" endpoints as Unity coroutines for adding, listing and reporting
 * informative games. The two writes are POSTs that are stored with the pending-request service
 * before sending and passed to DeleteIfRequestSucceeded afterwards. The listing is an untracked
 * GET returning an array. AddInformativeGame checks text lengths before it builds any request.
 */
using System;
using System.Collections;
using Sysavan.Core.Json;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Contents;
using UnityEngine.Networking;

namespace Sysavan.WebApi
{
public class ContentApi : IContentApi
{
    readonly IHttpRequest _httpRequest;
    readonly IHttpResponseHandler _httpResponseHandler;
    readonly IJsonService _jsonService;
    readonly IPendingRequestService _pendingRequestService;
    readonly IUrlService _urlService;

    public ContentApi(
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

    public IEnumerator AddInformativeGame(AddInformativeGameApiInput input, Action<HttpResponse> callback)
    {
        // Limits are inclusive: a choice of 100 characters passes and one of 101 throws. Checks
        // run in the order A, B, C, D, then question, so only the first failure is reported.
        // Because this is an iterator, the exception surfaces on the first MoveNext rather than
        // when the method is called, and no request is built or stored.
        if (input.choiceA.Length > 100)
        {
            throw new ArgumentException("choiceA max length is 100");
        }

        if (input.choiceB.Length > 100)
        {
            throw new ArgumentException("choiceB max length is 100");
        }

        if (input.choiceC.Length > 100)
        {
            throw new ArgumentException("choiceC max length is 100");
        }

        if (input.choiceD.Length > 100)
        {
            throw new ArgumentException("choiceD max length is 100");
        }

        // The question allows up to 300 characters, three times the limit for a choice.
        if (input.question.Length > 300)
        {
            throw new ArgumentException("question max length is 300");
        }

        string json = _jsonService.Serialize(input);

        UnityWebRequest request = _httpRequest.Post(_urlService.CreateUrl("Contents/AddInformativeGame"), json);

        _pendingRequestService.Store(request);
        yield return request.SendWebRequest();
        _pendingRequestService.DeleteIfRequestSucceeded(request);

        callback(_httpResponseHandler.Handle(request));
    }

    public IEnumerator GetInformativeGames(Action<HttpResponse<InformativeGameApiOutput[]>> callback)
    {
        // The listing is neither stored nor cleared with the pending-request service.
        UnityWebRequest request = _httpRequest.Get(_urlService.CreateUrl("Contents/GetInformativeGames"));
        yield return request.SendWebRequest();

        callback(_httpResponseHandler.Handle<InformativeGameApiOutput[]>(request));
    }

    public IEnumerator ReportInformativeGame(ReportInformativeGameApiInput input, Action<HttpResponse> callback)
    {
        string json = _jsonService.Serialize(input);

        UnityWebRequest request = _httpRequest.Post(_urlService.CreateUrl("Contents/ReportInformativeGame"), json);

        _pendingRequestService.Store(request);
        yield return request.SendWebRequest();
        _pendingRequestService.DeleteIfRequestSucceeded(request);

        callback(_httpResponseHandler.Handle(request));
    }
}
}
