/*
 * Fetches the daily, monthly and weekly top-user leaderboards. Each method sends one GET with the
 * requested page and passes a typed LeagueApiOutput to its callback once the request completes.
 * All three methods follow the same shape and differ only in the endpoint path. None of them goes
 * through a pending-request service.
 */
using System;
using System.Collections;
using Sysavan.Domain.Enums;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Leagues;

namespace Sysavan.WebApi
{
    public class LeagueApi : ILeagueApi
    {
        private readonly IHttpRequest _httpRequest;
        private readonly IHttpResponseHandler _httpResponseHandler;
        private readonly IUrlService _urlService;

        public LeagueApi(IHttpRequest httpRequest,
            IUrlService urlService,
            IHttpResponseHandler httpResponseHandler)
        {
            _httpRequest = httpRequest;
            _urlService = urlService;
            _httpResponseHandler = httpResponseHandler;
        }

        /// <summary>
        /// The PageIndex enum is cast to its integer value and sent as the "Page" pair. For
        /// example, a member whose value is 2 is sent as "2".
        /// </summary>
        public IEnumerator GetDailyTopUsers(PageIndex pageIndex, Action<HttpResponse<LeagueApiOutput>> callback)
        {
            var request =
                _httpRequest.Get(_urlService.CreateUrl("Leagues/GetDailyTopUsers"), "Page", ((int) pageIndex).ToString());
            yield return request.SendWebRequest();

            callback(_httpResponseHandler.Handle<LeagueApiOutput>(request));
        }

        public IEnumerator GetMonthlyTopUsers(PageIndex pageIndex, Action<HttpResponse<LeagueApiOutput>> callback)
        {
            var request =
                _httpRequest.Get(_urlService.CreateUrl("Leagues/GetMonthlyTopUsers"), "Page", ((int) pageIndex).ToString());
            yield return request.SendWebRequest();

            callback(_httpResponseHandler.Handle<LeagueApiOutput>(request));
        }


        /// <summary>
        /// Matches GetDailyTopUsers except for the endpoint. The callback runs only after the
        /// request finishes and the handler has processed it.
        /// </summary>
        public IEnumerator GetWeeklyTopUsers(PageIndex pageIndex, Action<HttpResponse<LeagueApiOutput>> callback)
        {
            var request =
                _httpRequest.Get(_urlService.CreateUrl("Leagues/GetWeeklyTopUsers"), "Page", ((int) pageIndex).ToString());
            yield return request.SendWebRequest();

            callback(_httpResponseHandler.Handle<LeagueApiOutput>(request));
        }
    }
}
