/*
 * Paged leaderboard queries for daily, weekly and monthly periods; each takes a PageIndex and
 * passes a LeagueServiceOutput to its callback.
 */
using Sysavan.Domain.Enums;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Leagues;
using System;
using System.Collections;

namespace Sysavan.Services
{
    public interface ILeagueService
    {
        IEnumerator GetDailyTopUsers(PageIndex pageIndex, Action<ServiceResponse<LeagueServiceOutput>> callback);
        IEnumerator GetWeeklyTopUsers(PageIndex pageIndex, Action<ServiceResponse<LeagueServiceOutput>> callback);
        IEnumerator GetMonthlyTopUsers(PageIndex pageIndex, Action<ServiceResponse<LeagueServiceOutput>> callback);
    }
}
