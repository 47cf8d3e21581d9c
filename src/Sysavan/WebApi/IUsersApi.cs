/*
 * Declares leaderboard and profile lookups as coroutine calls. Rankings come in three measures:
 * level, score and donations. Each measure has a nearby list that takes no arguments and a top
 * list paged by PageIndex, with its own output type. User stats are fetched by user id, and Search
 * takes an input model and returns an array of matching users.
 */
using System.Collections;
using Sysavan.Domain.Enums;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Users;

namespace Sysavan.WebApi
{
    public interface IUsersApi
    {
        IEnumerator GetNearbyUsersByLevel(System.Action<HttpResponse<UsersByLevelApiOutput[]>> callback);
        IEnumerator GetNearbyUsersByScore(System.Action<HttpResponse<UsersByScoreApiOutput[]>> callback);
        IEnumerator GetNearbyUsersByDonate(System.Action<HttpResponse<UsersByDonateApiOutput[]>> callback);
        IEnumerator GetTopUsersByLevel(PageIndex pageIndex, System.Action<HttpResponse<UsersByLevelApiOutput[]>> callback);
        IEnumerator GetTopUsersByScore(PageIndex pageIndex, System.Action<HttpResponse<UsersByScoreApiOutput[]>> callback);
        IEnumerator GetTopUsersByDonate(PageIndex pageIndex, System.Action<HttpResponse<UsersByDonateApiOutput[]>> callback);
        IEnumerator GetUserStats(long userId, System.Action<HttpResponse<UserStatsApiOutput>> callback);
        IEnumerator Search(UsersSearchApiInput input, System.Action<HttpResponse<UsersSearchApiOutput[]>> callback);
    }
}
