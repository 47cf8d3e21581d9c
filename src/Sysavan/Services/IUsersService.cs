/*
 * Contract for user rankings, stats and search. Rankings come by level, score and donation, each
 * in a nearby form and a paged top form. Each call returns an enumerator to be stepped as a
 * coroutine and passes a ServiceResponse wrapping an array of output models to its callback.
 * GetUserStats returns a single stats model for one user id.
 */
using System;
using System.Collections;
using Sysavan.Domain.Enums;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Users;
using Sysavan.WebApi.Models.Users;

namespace Sysavan.Services
{
    public interface IUsersService
    {
        IEnumerator GetNearbyUsersByLevel(Action<ServiceResponse<UsersByLevelServiceOutput[]>> callback);

        IEnumerator GetNearbyUsersByScore(Action<ServiceResponse<UsersByScoreServiceOutput[]>> callback);

        IEnumerator GetNearbyUsersByDonate(Action<ServiceResponse<UsersByDonateServiceOutput[]>> callback);

        /// <summary>
        /// The top rankings take a PageIndex, while the nearby ones above take none; each pair
        /// shares the same element type.
        /// </summary>
        IEnumerator GetTopUsersByLevel(PageIndex pageIndex, Action<ServiceResponse<UsersByLevelServiceOutput[]>> callback);

        IEnumerator GetTopUsersByScore(PageIndex pageIndex, Action<ServiceResponse<UsersByScoreServiceOutput[]>> callback);

        IEnumerator GetTopUsersByDonate(PageIndex pageIndex, Action<ServiceResponse<UsersByDonateServiceOutput[]>> callback);

        IEnumerator GetUserStats(long userId, Action<ServiceResponse<UserStatsServiceOutput>> callback);

        IEnumerator Search(UsersSearchServiceInput input, Action<ServiceResponse<UsersSearchServiceOutput[]>> callback);

        /// <summary>
        /// This overload takes a single user id instead of a search input but delivers the same
        /// array type, so callers can handle both results alike.
        /// </summary>
        IEnumerator Search(long userId, Action<ServiceResponse<UsersSearchServiceOutput[]>> callback);
    }
}
