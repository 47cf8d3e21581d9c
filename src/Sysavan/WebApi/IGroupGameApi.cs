/*
 * Declares the group match flow as coroutine calls. The caller searches for opponents with a list
 * of user ids, marks readiness, starts a game in a chosen category, confirms and plays rounds, and
 * reads the current state and history. Rounds here are identified by a numeric roundId, unlike the
 * string round ids in IGameApi.
 */
using System.Collections;
using System.Collections.Generic;
using Sysavan.Domain.Enums;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.GroupGames;

namespace Sysavan.WebApi
{
    public interface IGroupGameApi
    {
        IEnumerator ConfirmStartGame(long roundId, System.Action<HttpResponse> callback);
        IEnumerator GetCurrentGame(System.Action<HttpResponse<GroupGameApiOutput>> callback);
        IEnumerator GetGameHistories(System.Action<HttpResponse<IEnumerable<GroupGameHistoryApiOutput>>> callback);
        IEnumerator GetGameHistory(long gameId, System.Action<HttpResponse<GroupGameApiOutput>> callback);
        IEnumerator GetGroupState(System.Action<HttpResponse<GroupStateApiOutput>> callback);
        IEnumerator GetTurnDetails(long roundId, long userId, System.Action<HttpResponse<TurnDetailsApiOutput>> callback);
        /// <summary>
        /// Each play sends encrypted answer JSON together with the round id and a question key.
        /// </summary>
        IEnumerator PlayGame(string encryptedAnswerJson, long roundId, string questionUniqueKey, System.Action<HttpResponse<PlayApiOutput>> callback);
        IEnumerator SetReadyState(bool isReady, System.Action<HttpResponse> callback);
        IEnumerator StartGame(Category category, System.Action<HttpResponse<StartGameApiOutput>> callback);
        IEnumerator StartSearching(long[] userIds, System.Action<HttpResponse> callback);
        IEnumerator StopSearching(System.Action<HttpResponse> callback);
    }
}
