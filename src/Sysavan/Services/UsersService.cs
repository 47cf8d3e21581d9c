/*
 * Fetches leaderboards, user stats and search results from the users API as enumerators. Each
 * method converts the API models into service output models before passing them to the caller's
 * callback. Every public method first checks reachability; when offline it calls the callback at
 * once with an unreachable-internet response and ends without an API call. Otherwise it yields the
 * API enumerator, whose completion lambda maps the payload, passes it with the raw response
 * through the response handler, and then invokes the callback. The service keeps no state between
 * calls beyond its injected dependencies.
 */
using Sysavan.Services.Infrastructure;
using Sysavan.WebApi;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Users;
using System;
using System.Collections;
using System.Linq;
using Sysavan.Domain.Enums;
using Sysavan.Services.Models.Users;

namespace Sysavan.Services
{
	public class UsersService : IUsersService
	{
		#region fields

		private readonly InternetReachabilityChecker _internetReachabilityChecker;
		private readonly IServiceResponseHandler _serviceResponseHandler;
		private readonly IUsersApi _usersApi;

		#endregion

		public UsersService(IUsersApi usersApi, IServiceResponseHandler serviceResponseHandler, InternetReachabilityChecker internetReachabilityChecker)
		{
			_usersApi = usersApi;
			_serviceResponseHandler = serviceResponseHandler;
			_internetReachabilityChecker = internetReachabilityChecker;
		}

		/// <summary>
		/// Takes no page index, unlike GetTopUsersByDonate; the API decides which users count as
		/// nearby.
		/// </summary>
		public IEnumerator GetNearbyUsersByDonate(Action<ServiceResponse<UsersByDonateServiceOutput[]>> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(new ServiceResponse<UsersByDonateServiceOutput[]>().MarkAsUnreachableInternet());
				yield break;
			}

			yield return _usersApi.GetNearbyUsersByDonate(apiResponse =>
			{
				UsersByDonateServiceOutput[] payload = null;
				// A null payload stays null and an empty array maps to an empty array, so callers
				// can tell the two apart.
				if (apiResponse.payload != null)
					payload = apiResponse.payload.Select(item => new UsersByDonateServiceOutput
					{
						avatarPartIds = item.avatarPartIds,
						displayName = item.displayName,
						level = item.level,
						rank = item.rank,
						score = item.score,
						userId = item.userId,
						donate = item.donate
					}).ToArray();

				callback(_serviceResponseHandler.Handle(apiResponse, payload));
			});
		}

		/// <summary>
		/// All six leaderboard methods copy the same seven fields, including rank, score and
		/// donate, whichever ranking they request; only the output type differs.
		/// </summary>
		public IEnumerator GetNearbyUsersByLevel(Action<ServiceResponse<UsersByLevelServiceOutput[]>> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(new ServiceResponse<UsersByLevelServiceOutput[]>().MarkAsUnreachableInternet());
				yield break;
			}

			yield return _usersApi.GetNearbyUsersByLevel(apiResponse =>
			{
				UsersByLevelServiceOutput[] payload = null;
				if (apiResponse.payload != null)
					payload = apiResponse.payload.Select(item => new UsersByLevelServiceOutput
					{
						avatarPartIds = item.avatarPartIds,
						displayName = item.displayName,
						level = item.level,
						rank = item.rank,
						score = item.score,
						userId = item.userId,
						donate = item.donate
					}).ToArray();

				callback(_serviceResponseHandler.Handle(apiResponse, payload));
			});
		}

		/// <summary>
		/// Same flow as the other nearby methods, typed to the score output.
		/// </summary>
		public IEnumerator GetNearbyUsersByScore(Action<ServiceResponse<UsersByScoreServiceOutput[]>> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(new ServiceResponse<UsersByScoreServiceOutput[]>().MarkAsUnreachableInternet());
				yield break;
			}

			yield return _usersApi.GetNearbyUsersByScore(apiResponse =>
			{
				UsersByScoreServiceOutput[] payload = null;
				if (apiResponse.payload != null)
					payload = apiResponse.payload.Select(item => new UsersByScoreServiceOutput
					{
						avatarPartIds = item.avatarPartIds,
						displayName = item.displayName,
						level = item.level,
						rank = item.rank,
						score = item.score,
						userId = item.userId,
						donate = item.donate
					}).ToArray();

				callback(_serviceResponseHandler.Handle(apiResponse, payload));
			});
		}

		/// <summary>
		/// pageIndex is passed to the API unchanged; page size and bounds are left to the API.
		/// </summary>
		public IEnumerator GetTopUsersByDonate(PageIndex pageIndex, Action<ServiceResponse<UsersByDonateServiceOutput[]>> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(new ServiceResponse<UsersByDonateServiceOutput[]>().MarkAsUnreachableInternet());
				yield break;
			}

			yield return _usersApi.GetTopUsersByDonate(pageIndex, apiResponse =>
			{
				UsersByDonateServiceOutput[] payload = null;
				if (apiResponse.payload != null)
					payload = apiResponse.payload.Select(item => new UsersByDonateServiceOutput
					{
						avatarPartIds = item.avatarPartIds,
						displayName = item.displayName,
						level = item.level,
						rank = item.rank,
						score = item.score,
						userId = item.userId,
						donate = item.donate
					}).ToArray();

				callback(_serviceResponseHandler.Handle(apiResponse, payload));
			});
		}

		/// <summary>
		/// Same flow as GetTopUsersByDonate, typed to the level output.
		/// </summary>
		public IEnumerator GetTopUsersByLevel(PageIndex pageIndex, Action<ServiceResponse<UsersByLevelServiceOutput[]>> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(new ServiceResponse<UsersByLevelServiceOutput[]>().MarkAsUnreachableInternet());
				yield break;
			}

			yield return _usersApi.GetTopUsersByLevel(pageIndex, apiResponse =>
			{
				UsersByLevelServiceOutput[] payload = null;
				if (apiResponse.payload != null)
					payload = apiResponse.payload.Select(item => new UsersByLevelServiceOutput
					{
						avatarPartIds = item.avatarPartIds,
						displayName = item.displayName,
						level = item.level,
						rank = item.rank,
						score = item.score,
						userId = item.userId,
						donate = item.donate
					}).ToArray();

				callback(_serviceResponseHandler.Handle(apiResponse, payload));
			});
		}

		/// <summary>
		/// Same flow as GetTopUsersByDonate, typed to the score output.
		/// </summary>
		public IEnumerator GetTopUsersByScore(PageIndex pageIndex, Action<ServiceResponse<UsersByScoreServiceOutput[]>> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(new ServiceResponse<UsersByScoreServiceOutput[]>().MarkAsUnreachableInternet());
				yield break;
			}

			yield return _usersApi.GetTopUsersByScore(pageIndex, apiResponse =>
			{
				UsersByScoreServiceOutput[] payload = null;
				if (apiResponse.payload != null)
					payload = apiResponse.payload.Select(item => new UsersByScoreServiceOutput
					{
						avatarPartIds = item.avatarPartIds,
						displayName = item.displayName,
						level = item.level,
						rank = item.rank,
						score = item.score,
						userId = item.userId,
						donate = item.donate
					}).ToArray();

				callback(_serviceResponseHandler.Handle(apiResponse, payload));
			});
		}

		/// <summary>
		/// Returns a single stats object rather than an array, with nested group and per-category
		/// detail models.
		/// </summary>
		public IEnumerator GetUserStats(long userId, Action<ServiceResponse<UserStatsServiceOutput>> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(new ServiceResponse<UserStatsServiceOutput>().MarkAsUnreachableInternet());
				yield break;
			}

			yield return _usersApi.GetUserStats(userId, apiResponse =>
			{
				UserStatsServiceOutput payload = null;
				// Only the top-level payload is null-checked. The nested group becomes null when
				// absent, but details is projected without a check, so it must be present whenever
				// the payload is.
				if (apiResponse.payload != null)
					payload = new UserStatsServiceOutput
					{
						avatarPartIds = apiResponse.payload.avatarPartIds,
						displayName = apiResponse.payload.displayName,
						draws = apiResponse.payload.draws,
						losses = apiResponse.payload.losses,
						id = apiResponse.payload.id,
						level = apiResponse.payload.level,
						wins = apiResponse.payload.wins,
                        score = apiResponse.payload.score,
                        donate = apiResponse.payload.donate,
						groupGameStarCount = apiResponse.payload.groupGameStarCount,
						group = apiResponse.payload.group != null ? new UserStatsServiceOutput.GroupStatsModel
						{
							badge = apiResponse.payload.group.badge,
							title = apiResponse.payload.group.title,
						} : null,
						details = apiResponse.payload.details.Select(item => new UserStatsServiceOutput.StatsModel
						{
							category = item.category,
							easyCorrectAnswers = item.easyCorrectAnswers,
							easyIncorrectAnswers = item.easyIncorrectAnswers,
							hardCorrectAnswers = item.hardCorrectAnswers,
							hardIncorrectAnswers = item.hardIncorrectAnswers,
							mediumCorrectAnswers = item.mediumCorrectAnswers,
							mediumIncorrectAnswers = item.mediumIncorrectAnswers
						}).ToArray()
					};

				// The handler merges the mapped payload with the status of the raw response.
				callback(_serviceResponseHandler.Handle(apiResponse, payload));
			});
		}

		/// <summary>
		/// Convenience overload that sets only userId, so the other filters keep their default
		/// values.
		/// </summary>
		public IEnumerator Search(long userId, Action<ServiceResponse<UsersSearchServiceOutput[]>> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(new ServiceResponse<UsersSearchServiceOutput[]>().MarkAsUnreachableInternet());
				yield break;
			}

			// The nested Search checks reachability again. Whatever runs this enumerator must also
			// step the yielded enumerator, or the search never reaches the API.
			yield return Search(new UsersSearchServiceInput
			{
				userId = userId
			}, callback);
		}

		public IEnumerator Search(UsersSearchServiceInput input, Action<ServiceResponse<UsersSearchServiceOutput[]>> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(new ServiceResponse<UsersSearchServiceOutput[]>().MarkAsUnreachableInternet());
				yield break;
			}

			// The six filter fields are copied one to one, and unset filters pass through with
			// their default values.
			var apiInput = new UsersSearchApiInput
			{
				displayName = input.displayName,
				minLevel = input.minLevel,
				minScore = input.minScore,
				maxLevel = input.maxLevel,
				maxScore = input.maxScore,
				userId = input.userId
			};

			yield return _usersApi.Search(apiInput, apiResponse =>
			{
				// Search results carry fewer fields than leaderboard rows: id instead of userId,
				// and no rank or donate.
				UsersSearchServiceOutput[] payload = null;
				if (apiResponse.payload != null)
					payload = apiResponse.payload.Select(item => new UsersSearchServiceOutput
					{
						avatarPartIds = item.avatarPartIds,
						displayName = item.displayName,
						level = item.level,
						id = item.id,
						score = item.score
					}).ToArray();

				// The callback runs inside the API completion lambda, after the mapping above.
				callback(_serviceResponseHandler.Handle(apiResponse, payload));
			});
		}
	}
}
