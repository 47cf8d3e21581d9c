/*
 * Keeps the local game cache in step with the server: cached games are loaded, their ids and
 * modified dates go out through the startup service, and the reply is merged back into the cache
 * before the caller's callback runs. Setting isSkippingGameData defers a request, and only a
 * pending flag is recorded. A count of consecutive server-answered failures carries across calls.
 * It is reset by a success or by ResetConsecutiveGameDataErrorCounter, and from the second such
 * failure on the whole cache is wiped.
 */
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Startup;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Sysavan.Services
{
    public class StartupHelperService : IStartupHelperService
    {
        /// <summary>
        /// Set when a request was skipped, so callers can tell a refresh is still owed; cleared as
        /// soon as a request proceeds.
        /// </summary>
        public bool isAnyPendingGameData { get; private set; }
        /// <summary>
        /// The counter at 1 gives false; at 2 or more it gives true.
        /// </summary>
        public bool isConsecutiveGameDataErrorOccurred { get { return _consecutiveGameDataError >= 2; } }
        public bool isSkippingGameData { get; set; }

        private readonly IAdsService _adsService;
        private readonly IStartupService _startupService;
        private readonly IGameHelperService _gameHelperService;
        private int _consecutiveGameDataError;

        public StartupHelperService(IStartupService startupService, IGameHelperService gameHelperService, IAdsService adsService)
        {
            _startupService = startupService;
            _gameHelperService = gameHelperService;
            _adsService = adsService;
        }

        public IEnumerator GetGameData(bool invalidateQuestionsMarkedAsSeen, Action<ServiceResponse<Models.Startup.GameData.GameServiceModel[]>> callback)
        {
            // A skipped request returns without invoking callback, so callers must not wait on it.
            if (isSkippingGameData)
            {
                isAnyPendingGameData = true;
                Debug.Log($"<color=\"red\"><b>GetGameData: </b> is pending</color>");
                yield break;
            }
            else
            {
                isAnyPendingGameData = false;
                Debug.Log($"<color=\"red\"><b>GetGameData: </b> is resolving</color>");
            }

            try
            {
                _gameHelperService.LoadAllGames();
            }
            catch
            {
                // If the stored games cannot be loaded, the store is wiped and reloaded so the
                // request still goes out.
                _gameHelperService.DeleteAllGames();
                _gameHelperService.LoadAllGames();
            }

            var modifiedDates = GetModifiedDates(_gameHelperService.games);
            yield return _startupService.GetGameData
            (
                modifiedDates,
                response =>
                {
                    if (!response.isSucceeded)
                    {
                        // Network errors, unreachable internet and an invalid token neither raise
                        // nor reset the counter. Example: two other failures in a row raise it to
                        // 2 and delete all cached games, while a network error between them leaves
                        // it at 1.
                        if (!response.isNetworkError && !response.isInternetNotReachable && response.resultCode != Domain.Enums.ApiResultCode.InvalidToken)
                            if (++_consecutiveGameDataError >= 2)
                                _gameHelperService.DeleteAllGames();


                        callback.Invoke(new ServiceResponse<Models.Startup.GameData.GameServiceModel[]>(response, null));
                        return;
                    }
                    Debug.Log($"<color=\"red\"><b>GetGameData: </b> is resolved</color>");
                    _consecutiveGameDataError = 0;
                    // StartupService assigns gameData before invoking this callback, so this reads
                    // the data from this reply.
                    foreach (var game in _startupService.gameData.games)
                    {
                        _gameHelperService.UpdateCache(game);
                    }

                    foreach (var notFoundGameId in _startupService.gameData.notFoundGameIds)
                    {
                        _gameHelperService.DeleteGame(notFoundGameId);
                    }

                    // Uses the dates sent with this request, captured before the cache was
                    // updated.
                    if (invalidateQuestionsMarkedAsSeen)
                        _gameHelperService.InvalidateIfQuestionsMarkedAsSeen(modifiedDates);

                    _startupService.gameData.gameChats.ToList().ForEach(gameChat =>
                    {
                        // Chat counts reach only games already in the cache; the null-conditional
                        // skips unmatched ids.
                        _gameHelperService.games.ToList().Find(game => game.id == gameChat.gameId)?.SetNewChatMessageCount(gameChat.count);
                    });

                    _adsService.nextAdValidTime = response.output.accountDetails.nextAdValidTime;

                    callback.Invoke(new ServiceResponse<Models.Startup.GameData.GameServiceModel[]>(response, response.output.games));
                }
            );
        }

        public void ResetConsecutiveGameDataErrorCounter()
        {
            _consecutiveGameDataError = 0;
        }

        /// <summary>
        /// One entry per cached game, in cache order; an empty cache yields an empty array.
        /// </summary>
        private WebApi.Models.Startup.GameModifiedDate[] GetModifiedDates(Domain.Games.Game[] games)
        {
            return games.Select(game => new WebApi.Models.Startup.GameModifiedDate
            {
                date = game.modifiedDate,
                gameId = game.id,
            }).ToArray();
        }
    }
}
