/*
 * Declares the match endpoints as coroutine calls that report through callbacks. They cover
 * starting friendly or ranked matches, fetching a game with its chat and history, loading
 * questions per round, and posting results. Several calls pair a numeric game id with a string
 * round id or turn id, so both must be known before calling. The friendly-match calls take the
 * requester's or the friend's user id rather than a game id.
 */
using System.Collections;
using Sysavan.Domain.Enums;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Games;

namespace Sysavan.WebApi
{
    public interface IGameApi
    {
        IEnumerator BlockFriendlyMatch(long requesterId, System.Action<HttpResponse> callback);
        IEnumerator BlockGameChat(bool chatBlocked, long gameId, System.Action<HttpResponse> callback);
        IEnumerator ChangeCategories(long gameId, string roundId, System.Action<HttpResponse<Category[]>> callback);
        IEnumerator GetGame(long gameId, System.Action<HttpResponse<GameApiModel>> callback);
        IEnumerator GetGameChat(long gameId, System.Action<HttpResponse<GameChatApiOutput>> callback);
        IEnumerator GetGamesHistory(System.Action<HttpResponse<GameHistoryApiOutput[]>> callback);
        IEnumerator GetMatchQuestions(Category category, long gameId, string roundId, System.Action<HttpResponse<MatchQuestionsApiOutput>> callback);
        IEnumerator MarkQuestionsAsSeen(long gameId, string gameTurnId, System.Action<HttpResponse> callback);
        IEnumerator NewFriendlyMatch(long requesterId, System.Action<HttpResponse<NewFriendlyMatchApiOutput>> callback);
        IEnumerator NewRankedMatch(RankedMatchType type, System.Action<HttpResponse<NewRankedMatchApiOutput>> callback);
        IEnumerator RejectFriendlyMatch(long requesterId, System.Action<HttpResponse> callback);
        IEnumerator ReportGameChat(long gameId, System.Action<HttpResponse> callback);
        IEnumerator RequestFriendlyMatch(long friendId, System.Action<HttpResponse> callback);
        IEnumerator SendGameMessage(string message, long gameId, System.Action<HttpResponse> callback);
        /// <summary>
        /// Answers go up as a JSON string that the caller has already encrypted, tied to the given
        /// game and round.
        /// </summary>
        IEnumerator SetMatchResult(string encryptedAnswersJson, long gameId, string roundId, System.Action<HttpResponse> callback);
        /// <summary>
        /// UseExtraTime and UseHint take no game or round argument.
        /// </summary>
        IEnumerator UseExtraTime(System.Action<HttpResponse> callback);
        IEnumerator UseHint(System.Action<HttpResponse> callback);
    }
}
