/*
 * Declares three coroutine calls that fetch the daily, weekly or monthly top users one PageIndex
 * page at a time, each returning LeagueApiOutput.
 */
using System.Collections;
using Sysavan.Domain.Enums;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Leagues;

namespace Sysavan.WebApi
{
    public interface ILeagueApi
    {
        IEnumerator GetDailyTopUsers(PageIndex pageIndex, System.Action<HttpResponse<LeagueApiOutput>> callback);
        IEnumerator GetWeeklyTopUsers(PageIndex pageIndex, System.Action<HttpResponse<LeagueApiOutput>> callback);
        IEnumerator GetMonthlyTopUsers(PageIndex pageIndex, System.Action<HttpResponse<LeagueApiOutput>> callback);
    }
}
