/*
 * Fetches the news list from the news API as a coroutine and copies each item's title,
 * description, image URL, id and modified date into a NewsServiceOutput. When the internet is
 * unreachable, the callback gets an unreachable response at once and no request is made.
 */
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.News;
using Sysavan.WebApi;
using Sysavan.WebApi.Infrastructure;
using System;
using System.Collections;
using System.Linq;

namespace Sysavan.Services
{
    public class NewsService : INewsService
    {
        readonly InternetReachabilityChecker _internetReachabilityChecker;
        readonly INewsApi _newsApi;
        readonly IServiceResponseHandler _serviceResponseHandler;

        public NewsService(
           INewsApi newsApi, 
           IServiceResponseHandler serviceResponseHandler,
           InternetReachabilityChecker internetReachabilityChecker)
        {
            _newsApi = newsApi;
            _serviceResponseHandler = serviceResponseHandler;
            _internetReachabilityChecker = internetReachabilityChecker;
        }

        public IEnumerator GetNews(
            Action<ServiceResponse<NewsServiceOutput[]>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse<NewsServiceOutput[]>().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _newsApi.GetNews((apiResponse) =>
            {
                NewsServiceOutput[] serviceOutput = null;

                // A null payload still reaches the handler, with a null output, so the caller gets
                // a response built from apiResponse.
                if (apiResponse.payload != null)
                {
                    // Items keep the order in which the API returned them.
                    serviceOutput = apiResponse.payload.Select((item) => new NewsServiceOutput()
                    {
                        description = item.description,
                        id = item.id,
                        imageUrl = item.imageUrl,
                        title = item.title,
                        modifiedDate = item.modifiedDate
                    }).ToArray();
                }

                callback(_serviceResponseHandler.Handle(apiResponse, serviceOutput));
            });
        }
    }
}
