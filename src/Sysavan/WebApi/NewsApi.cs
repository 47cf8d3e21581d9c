/*
 * Fetches the news list with one GET and passes a NewsApiOutput array to the callback. It is the
 * only GET in these API classes that is registered with the pending-request service for its
 * lifetime and dropped from it once it succeeds.
 */
using System;
using System.Collections;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.News;

namespace Sysavan.WebApi
{
    public class NewsApi : INewsApi
    {
        private readonly IHttpRequest _httpRequest;
        private readonly IHttpResponseHandler _httpResponseHandler;
        private readonly IPendingRequestService _pendingRequestService;
        private readonly IUrlService _urlService;

        public NewsApi(IHttpRequest httpRequest, IUrlService urlService, IHttpResponseHandler httpResponseHandler,
            IPendingRequestService pendingRequestService)
        {
            _httpRequest = httpRequest;
            _urlService = urlService;
            _httpResponseHandler = httpResponseHandler;
            _pendingRequestService = pendingRequestService;
        }

        public IEnumerator GetNews(Action<HttpResponse<NewsApiOutput[]>> callback)
        {
            var request = _httpRequest.Get(_urlService.CreateUrl("News/GetNews"));
            // The request is stored before sending, even though it carries no body.
            _pendingRequestService.Store(request);
            yield return request.SendWebRequest();

            // Runs before the callback, so a successful fetch is already removed from the service
            // when the caller receives the news.
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle<NewsApiOutput[]>(request));
        }
    }
}
