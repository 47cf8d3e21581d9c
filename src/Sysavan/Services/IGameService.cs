/*
 * Declares the game calls at the id level: matches, rounds, questions, chat and help items are
 * addressed by gameId, roundId or gameTurnId. Results come back as service output models through
 * ServiceResponse callbacks. Every member returns IEnumerator, so none gives a result
 * synchronously.
 */
using Sysavan.Domain.Enums;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Games;
using Sysavan.Services.Models.Startup.GameData;
using System;
using System.Collections;

namespace Sysavan.Services
{
    public interface IGameService
    {
        IEnumerator BlockFriendlyMatch(long requesterId, Action<ServiceResponse> callback);
        IEnumerator BlockGameChat(bool chatBlocked, long gameId, Action<ServiceResponse> callback);
        /// <summary>
        /// Returns a Category array for the given game and round id.
        /// </summary>
        IEnumerator ChangeCategories(long gameId, string roundId, Action<ServiceResponse<Category[]>> callback);
        IEnumerator GetChat(long gameId, Action<ServiceResponse<GameChatServiceOutput>> callback);
        IEnumerator GetGame(long gameId, Action<ServiceResponse<GameServiceModel>> callback);
        IEnumerator GetGamesHistory(Action<ServiceResponse<GameHistoryServiceOutput[]>> callback);
        /// <summary>
        /// Needs a Category as well as the game and round ids.
        /// </summary>
        IEnumerator GetMatchQuestions(Category category, long gameId, string roundId, Action<ServiceResponse<MatchQuestionsServiceOutput>> callback);
        IEnumerator MarkQuestionsAsSeen(long gameId, string gameTurnId, Action<ServiceResponse> callback);
        /// <summary>
        /// Friendly matches start from a requester id, while ranked matches start from a
        /// RankedMatchType.
        /// </summary>
        IEnumerator NewFriendlyMatch(long requesterId, Action<ServiceResponse<NewFriendlyMatchServiceOutput>> callback);
        IEnumerator NewRankedMatch(RankedMatchType type, Action<ServiceResponse<NewRankedMatchServiceOutput>> callback);
        IEnumerator RejectFriendlyMatch(long requesterId, Action<ServiceResponse> callback);
        IEnumerator ReportGameChat(long gameId, Action<ServiceResponse> callback);
        IEnumerator RequestFriendlyMatch(long friendId, Action<ServiceResponse> callback);
        IEnumerator SendGameMessage(string message, long gameId, Action<ServiceResponse> callback);
        /// <summary>
        /// Answers arrive as one string named encryptedAnswersJson, alongside the game and round
        /// ids.
        /// </summary>
        IEnumerator SetMatchResult(string encryptedAnswersJson, long gameId, string roundId, Action<ServiceResponse> callback);
        /// <summary>
        /// UseExtraTime and UseHint take only a callback, with no game or round id.
        /// </summary>
        IEnumerator UseExtraTime(Action<ServiceResponse> callback);
        IEnumerator UseHint(Action<ServiceResponse> callback);
    }
}
