/*
 * Declares one coroutine call that fetches the news items as an array.
 */
using System.Collections;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.News;

namespace Sysavan.WebApi
{
    public interface INewsApi
    {
        IEnumerator GetNews(System.Action<HttpResponse<NewsApiOutput[]>> callback);
    }
}
