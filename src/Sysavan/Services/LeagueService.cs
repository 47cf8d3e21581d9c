/*
 * Fetches daily, monthly and weekly league rankings from the league API as coroutines and turns
 * each API payload into a LeagueServiceOutput for the caller. The three methods share one path:
 * check internet reachability and, if it is down, send an unreachable result straight to the
 * callback. Otherwise they yield the API coroutine, and inside its completion lambda they copy the
 * payload's end date, optional current user and top users list into service models. The response
 * handler then combines the raw API response with that output, and the caller receives what it
 * returns. Apart from the injected dependencies, no state is kept between calls.
 */
using Sysavan.Domain.Enums;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Leagues;
using Sysavan.WebApi;
using Sysavan.WebApi.Infrastructure;
using System;
using System.Collections;
using System.Linq;

namespace Sysavan.Services
{
    public class LeagueService : ILeagueService
    {
        readonly InternetReachabilityChecker _internetReachabilityChecker;
        readonly IServiceResponseHandler _serviceResponseHandler;
        readonly ILeagueApi _leagueApi;

        public LeagueService(
            ILeagueApi leagueApi,
            IServiceResponseHandler serviceResponseHandler,
            InternetReachabilityChecker internetReachabilityChecker)
        {
            _leagueApi = leagueApi;
            _serviceResponseHandler = serviceResponseHandler;
            _internetReachabilityChecker = internetReachabilityChecker;
        }

        /// <summary>
        /// This is an iterator method, so none of its body runs when it is called. The reachability
        /// check and the request start only when the returned enumerator is first advanced, for
        /// example by yielding it from a coroutine.
        /// </summary>
        public IEnumerator GetDailyTopUsers(
            PageIndex pageIndex,
            Action<ServiceResponse<LeagueServiceOutput>> callback)
        {
            // When offline, the callback is invoked during that first step with an
            // unreachable-internet response and no output, and no API request is made.
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse<LeagueServiceOutput>().MarkAsUnreachableInternet());
                yield break;
            }

            // Yielding the API's enumerator lets the coroutine runner drive the request. The
            // lambda is the API's completion handler, so the caller's callback is reached only
            // through it.
            yield return _leagueApi.GetDailyTopUsers(pageIndex, (apiResponse) =>
            {
                LeagueServiceOutput serviceOutput = null;

                // A null payload leaves serviceOutput null, but the handler is still called, so
                // the caller still gets a response built from apiResponse.
                if (apiResponse.payload != null)
                {
                    // A missing current user maps to null. topUsers becomes a new array in the
                    // order the API returned it, so entries ranked 1, 2, 3 stay in that order.
                    serviceOutput = new LeagueServiceOutput()
                    {
                        endDate = apiResponse.payload.endDate,
                        user = apiResponse.payload.user != null
                            ? new LeagueServiceOutput.UserServiceOutput()
                            {
                                avatarPartIds = apiResponse.payload.user.avatarPartIds,
                                displayName = apiResponse.payload.user.displayName,
                                level = apiResponse.payload.user.level,
                                rank = apiResponse.payload.user.rank,
                                leagueScore = apiResponse.payload.user.leagueScore,
                                score = apiResponse.payload.user.score,
                                userId = apiResponse.payload.user.userId
                            }
                            : null,
                        topUsers = apiResponse.payload.topUsers.Select((item) => new LeagueServiceOutput.UserServiceOutput()
                        {
                            avatarPartIds = item.avatarPartIds,
                            displayName = item.displayName,
                            level = item.level,
                            rank = item.rank,
                            leagueScore = item.leagueScore,
                            score = item.score,
                            userId = item.userId
                        }).ToArray()
                    };
                }

                callback(_serviceResponseHandler.Handle(apiResponse, serviceOutput));
            });
        }

        /// <summary>
        /// This is the same flow as the daily ranking but calls the monthly endpoint. A change to
        /// the mapping has to be made in all three methods to keep their outputs alike.
        /// </summary>
        public IEnumerator GetMonthlyTopUsers(
            PageIndex pageIndex,
            Action<ServiceResponse<LeagueServiceOutput>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse<LeagueServiceOutput>().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _leagueApi.GetMonthlyTopUsers(pageIndex, (apiResponse) =>
            {
                LeagueServiceOutput serviceOutput = null;

                if (apiResponse.payload != null)
                {
                    // The mapping is the same field for field as in the daily ranking, including
                    // null for a missing current user.
                    serviceOutput = new LeagueServiceOutput()
                    {
                        endDate = apiResponse.payload.endDate,
                        user = apiResponse.payload.user != null
                            ? new LeagueServiceOutput.UserServiceOutput()
                            {
                                avatarPartIds = apiResponse.payload.user.avatarPartIds,
                                displayName = apiResponse.payload.user.displayName,
                                level = apiResponse.payload.user.level,
                                rank = apiResponse.payload.user.rank,
                                leagueScore = apiResponse.payload.user.leagueScore,
                                score = apiResponse.payload.user.score,
                                userId = apiResponse.payload.user.userId
                            }
                            : null,
                        topUsers = apiResponse.payload.topUsers.Select((item) => new LeagueServiceOutput.UserServiceOutput()
                        {
                            avatarPartIds = item.avatarPartIds,
                            displayName = item.displayName,
                            level = item.level,
                            rank = item.rank,
                            leagueScore = item.leagueScore,
                            score = item.score,
                            userId = item.userId
                        }).ToArray()
                    };
                }

                callback(_serviceResponseHandler.Handle(apiResponse, serviceOutput));
            });
        }

        /// <summary>
        /// This is the weekly variant. The service never inspects pageIndex; it only passes it on
        /// to the API.
        /// </summary>
        public IEnumerator GetWeeklyTopUsers(
            PageIndex pageIndex,
            Action<ServiceResponse<LeagueServiceOutput>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse<LeagueServiceOutput>().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _leagueApi.GetWeeklyTopUsers(pageIndex, (apiResponse) =>
            {
                LeagueServiceOutput serviceOutput = null;

                if (apiResponse.payload != null)
                {
                    serviceOutput = new LeagueServiceOutput()
                    {
                        endDate = apiResponse.payload.endDate,
                        user = apiResponse.payload.user != null
                            ? new LeagueServiceOutput.UserServiceOutput()
                            {
                                avatarPartIds = apiResponse.payload.user.avatarPartIds,
                                displayName = apiResponse.payload.user.displayName,
                                level = apiResponse.payload.user.level,
                                rank = apiResponse.payload.user.rank,
                                leagueScore = apiResponse.payload.user.leagueScore,
                                score = apiResponse.payload.user.score,
                                userId = apiResponse.payload.user.userId
                            }
                            : null,
                        topUsers = apiResponse.payload.topUsers.Select((item) => new LeagueServiceOutput.UserServiceOutput()
                        {
                            avatarPartIds = item.avatarPartIds,
                            displayName = item.displayName,
                            level = item.level,
                            rank = item.rank,
                            leagueScore = item.leagueScore,
                            score = item.score,
                            userId = item.userId
                        }).ToArray()
                    };
                }

                // Each time the API invokes this lambda, the caller's callback runs once, and its
                // output is null whenever the payload was missing.
                callback(_serviceResponseHandler.Handle(apiResponse, serviceOutput));
            });
        }
    }
}
