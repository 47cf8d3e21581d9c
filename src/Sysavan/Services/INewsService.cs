/*
 * Fetches news items as an array, passed to the callback of an enumerator-based call.
 */
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.News;
using System;
using System.Collections;

namespace Sysavan.Services
{
    public interface INewsService
    {
        IEnumerator GetNews(Action<ServiceResponse<NewsServiceOutput[]>> callback);
    }
}
