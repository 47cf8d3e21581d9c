/*
 * Contract for the group game flow: searching for opponents, confirming and starting a round,
 * playing answers by category, and reading current state, turn details and history. Each operation
 * returns an enumerator to be stepped as a coroutine and passes its outcome to the callback as a
 * ServiceResponse instead of returning it. Calls that bring data back use the typed
 * ServiceResponse with an output model, and the rest use the plain one. ClearCache and the
 * seen-but-not-submitted flag expose client-side state that is kept between calls.
 */
using Sysavan.Domain.Enums;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.GroupGames;
using Sysavan.WebApi.Models.GroupGames;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Sysavan.Services
{
    public interface IGroupGameService
    {
        bool isLatestQuestionSeenButNotSubmitted { get; }
        void ClearCache();
        IEnumerator ConfirmStartGame(long roundId, Action<ServiceResponse> callback);
        IEnumerator GetCurrentGame(Action<ServiceResponse<GroupGameServiceOutput>> callback);
        IEnumerator GetGameHistory(long gameId, Action<ServiceResponse<GroupGameServiceOutput>> callback);
        IEnumerator GetGameHistories(Action<ServiceResponse<IEnumerable<GroupGameHistoryServiceOutput>>> callback);
        IEnumerator GetGroupState(Action<ServiceResponse<GroupStateServiceOutput>> callback);
        IEnumerator GetTurnDetails(long roundId, long userId, Category category, Action<ServiceResponse<TurnDetailsServiceOutput>> callback);
        IEnumerator PlayGame(long roundId, Category category, GroupGameAnswer answer, Action<ServiceResponse<PlayGameServiceOutput>> callback);
        IEnumerator SetReadyState(bool isReady, Action<ServiceResponse> callback);
        IEnumerator StartGame(Category category, Action<ServiceResponse<StartGameServiceOutput>> callback);
        IEnumerator StartSearching(long[] userIds, Action<ServiceResponse> callback);
        IEnumerator StopSearching(Action<ServiceResponse> callback);
    }
}
