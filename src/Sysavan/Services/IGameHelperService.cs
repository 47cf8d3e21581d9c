/*
 * Declares the game layer that works with domain Game, GameRound and Question objects: friendly
 * and ranked matches, questions, answers, chat clear dates and a set of stored games. Where
 * IGameService takes ids and returns service models, these members take and give Game objects. For
 * example, GetGame here yields a Game, while IGameService.GetGame yields a GameServiceModel. The
 * iterator members report through ServiceResponse callbacks, and the others are synchronous.
 */
using Sysavan.Domain.Enums;
using Sysavan.Domain.Games;
using Sysavan.Domain.Games.Questions;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Startup.GameData;
using Sysavan.WebApi.Models.Startup;
using System;
using System.Collections;

namespace Sysavan.Services
{
    public interface IGameHelperService
    {
        Game[] games { get; }
        int numberOfFriendlyGamesLeftPerDay { get; }

        /// <summary>
        /// This is the only event here, and it is raised for ranked matches only. Friendly match
        /// creation has no matching event.
        /// </summary>
        event Action<Game> rankedMatchCreated;

        IEnumerator BlockFriendlyMatch(long requesterId, Action<ServiceResponse> callback);
        IEnumerator ChangeCategories(Game game, GameRound round, Action<ServiceResponse<Category[]>> callback);
        void ClearCache();
        bool ConsumeExtraTimeHelp();
        bool ConsumeHintHelp();
        IEnumerator CreateFriendlyMatch(long requesterId, Action<ServiceResponse<Game>> callback);
        IEnumerator CreateRankedMatch(RankedMatchType type, Action<ServiceResponse<Game>> callback);
        void DeleteAllGames();
        void DeleteGame(long id);
        /// <summary>
        /// Takes whether the answer was right, and the answer already serialized to a string.
        /// </summary>
        void EndAnswerLatestQuestion(Game game, bool rightAnswered, string serializedAnswer);
        DateTime? GetChatClearDate(long gameId);
        IEnumerator GetGame(long gameId, Action<ServiceResponse<Game>> callback);
        Question GetLatestUnansweredQuestion(Game game);
        Game[] GetPlayingGames();
        /// <summary>
        /// Takes GameModifiedDate values from the web API startup models rather than a service
        /// model.
        /// </summary>
        void InvalidateIfQuestionsMarkedAsSeen(GameModifiedDate[] gameModifiedDates);
        void LoadAllGames();
        IEnumerator LoadQuestions(Game game, GameRound round, Action<ServiceResponse<Question[]>> callback);
        IEnumerator RejectFriendlyMatch(long requesterId, Action<ServiceResponse> callback);
        IEnumerator RequestFriendlyMatch(long friendId, Action<ServiceResponse> callback);
        void Save(Game game);
        void SetChatClearDate(long gameId, DateTime dateTime);
        void StartAnswerLatestQuestion(Game game);
        IEnumerator SubmitLatestAnswers(Game game, Action<ServiceResponse> callback);
        /// <summary>
        /// Takes the GameServiceModel type that IGameService returns, and gives back a domain Game.
        /// </summary>
        Game UpdateCache(GameServiceModel gameModel);
        IEnumerator UpdateGame(Game game, Action<ServiceResponse<Game>> callback);
    }
}
