/*
 * Client wrappers for the server's Games endpoints: each method builds one HTTP request, yields
 * until it finishes and hands the handled response to a callback. POST calls serialize a small
 * input object through the JSON service. GET calls pass name/value pairs to the Get helper. In
 * both cases the URL service builds the URL from a "Games/..." path. Most state-changing posts,
 * plus GetMatchQuestions, register the request with the pending-request service before sending and
 * ask it to delete the request if it succeeded, before the callback runs. The injected services
 * are shared across calls, and the class keeps no per-call state.
 */
namespace Sysavan.WebApi
{
    using System;
    using System.Collections;
    using Sysavan.Core.Json;
    using Sysavan.Domain.Enums;
    using Sysavan.WebApi.Infrastructure;
    using Sysavan.WebApi.Models.Games;
    using UnityEngine.Networking;

    /// <summary>
    /// Every method is an iterator, so nothing is serialized, stored or sent until the caller first
    /// advances the returned enumerator, typically by running it as a coroutine.
    /// </summary>
    public class GameApi : IGameApi
    {
        private readonly IHttpRequest _httpRequest;
        private readonly IHttpResponseHandler _httpResponseHandler;
        private readonly IJsonService _jsonService;
        /// <summary>
        /// Only the calls that register requests use this; GetGame, GetGameChat, GetGamesHistory,
        /// UseExtraTime and UseHint never touch it.
        /// </summary>
        private readonly IPendingRequestService _pendingRequestService;
        private readonly IUrlService _urlService;

        public GameApi(IHttpRequest httpRequest, 
                       IUrlService urlService,
                       IJsonService jsonService, 
                       IHttpResponseHandler httpResponseHandler, 
                       IPendingRequestService pendingRequestService)
        {
            _httpRequest= httpRequest;
            _urlService = urlService;
            _jsonService = jsonService;
            _httpResponseHandler = httpResponseHandler;
            _pendingRequestService = pendingRequestService;
        }

        /// <summary>
        /// The response has no typed payload, so the untyped Handle overload is used and the
        /// callback receives a plain HttpResponse.
        /// </summary>
        public IEnumerator BlockFriendlyMatch(long requesterId, Action<HttpResponse> callback)
        {
            var json = _jsonService.Serialize(new BlockFriendlyGameApiInput
            {
                requesterId = requesterId
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("Games/BlockFriendlyMatch"), json);
            // Registering before the send means a coroutine stopped during the wait leaves the
            // request stored, because the delete step below is never reached.
            _pendingRequestService.Store(request);
            // Execution resumes here only after the web request has finished, whether it succeeded
            // or not.
            yield return request.SendWebRequest();
            // This runs before the callback, so code reacting to the response already sees the
            // pending-request service updated.
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle(request));
        }

        /// <summary>
        /// The flag is forwarded unchanged with the game id, so the same endpoint receives either
        /// true or false.
        /// </summary>
        public IEnumerator BlockGameChat(bool chatBlocked, long gameId, Action<HttpResponse> callback)
        {
            var json = _jsonService.Serialize(new BlockUserGameChatApiInput
            {
                chatBlocked = chatBlocked,
                gameId = gameId
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("Games/BlockGameChat"), json);
            _pendingRequestService.Store(request);
            yield return request.SendWebRequest();
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle(request));
        }

        /// <summary>
        /// The round id goes into the JSON field gameRoundId, and a successful reply is parsed into
        /// an array of Category values.
        /// </summary>
        public IEnumerator ChangeCategories(long gameId, string roundId, Action<HttpResponse<Category[]>> callback)
        {
            var json = _jsonService.Serialize(new ChangeCategoriesApiInput
            {
                gameId = gameId,
                gameRoundId = roundId
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("Games/ChangeCategories"), json);
            _pendingRequestService.Store(request);
            yield return request.SendWebRequest();
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle<Category[]>(request));
        }

        /// <summary>
        /// This is a read-only lookup that is not registered as pending; for game 42 the Get helper
        /// receives the pair ("gameId", "42").
        /// </summary>
        public IEnumerator GetGame(long gameId, Action<HttpResponse<GameApiModel>> callback)
        {
            var request = _httpRequest.Get(_urlService.CreateUrl("Games/GetGame"),
                                           "gameId",
                                           $"{gameId}");

            yield return request.SendWebRequest();
            callback(_httpResponseHandler.Handle<GameApiModel>(request));
        }

        /// <summary>
        /// It has the same shape as GetGame against Games/GetGameChat, and the chat comes back as a
        /// single GameChatApiOutput.
        /// </summary>
        public IEnumerator GetGameChat(long gameId, Action<HttpResponse<GameChatApiOutput>> callback)
        {
            var request = _httpRequest.Get(_urlService.CreateUrl("Games/GetGameChat"),
                                           "gameId",
                                           $"{gameId}");

            yield return request.SendWebRequest();
            callback(_httpResponseHandler.Handle<GameChatApiOutput>(request));
        }

        /// <summary>
        /// The request carries only the URL with no query pairs, and the history arrives as an
        /// array of entries.
        /// </summary>
        public IEnumerator GetGamesHistory(Action<HttpResponse<GameHistoryApiOutput[]>> callback)
        {
            var request = _httpRequest.Get(_urlService.CreateUrl("Games/GetGamesHistory"));
            yield return request.SendWebRequest();
            callback(_httpResponseHandler.Handle<GameHistoryApiOutput[]>(request));
        }

        /// <summary>
        /// This is the only GET in this class that is registered with the pending-request service
        /// and cleared afterwards, like the state-changing posts.
        /// </summary>
        public IEnumerator GetMatchQuestions(Category category,
                                             long gameId,
                                             string roundId,
                                             Action<HttpResponse<MatchQuestionsApiOutput>> callback)
        {
            // Arguments alternate between name and value. The category enum is sent as its
            // underlying integer, so a member with value 3 goes out as "3". roundId is passed
            // through without formatting.
            var request = _httpRequest.Get(_urlService.CreateUrl("Games/GetMatchQuestions"),
                                           "category", $"{(int) category}",
                                           "gameId", $"{gameId}",
                                           "gameRoundId", roundId);

            _pendingRequestService.Store(request);
            yield return request.SendWebRequest();
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle<MatchQuestionsApiOutput>(request));
        }

        /// <summary>
        /// The gameTurnId argument is sent in the gameRoundId field, and the endpoint path is
        /// Games/MatchQuestionsWereSeen.
        /// </summary>
        public IEnumerator MarkQuestionsAsSeen(long gameId, string gameTurnId, Action<HttpResponse> callback)
        {
            var json = _jsonService.Serialize(new MarkQuestionsAsSeenApiInput
            {
                gameId = gameId,
                gameRoundId = gameTurnId
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("Games/MatchQuestionsWereSeen"), json);
            _pendingRequestService.Store(request);
            yield return request.SendWebRequest();
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle(request));
        }

        /// <summary>
        /// It posts a RequesterApiInput; RejectFriendlyMatch sends the same input type, and only
        /// the path and response type differ.
        /// </summary>
        public IEnumerator NewFriendlyMatch(long requesterId,
                                            Action<HttpResponse<NewFriendlyMatchApiOutput>> callback)
        {
            var json = _jsonService.Serialize(new RequesterApiInput
            {
                requesterId = requesterId
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("Games/NewFriendlyMatch"), json);
            _pendingRequestService.Store(request);
            yield return request.SendWebRequest();
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle<NewFriendlyMatchApiOutput>(request));
        }

        /// <summary>
        /// The enum is serialized inside RankedMatchApiInput by the JSON service, so its wire form
        /// depends on that service; the path used is Games/NewRankedMatch2.
        /// </summary>
        public IEnumerator NewRankedMatch(RankedMatchType type, Action<HttpResponse<NewRankedMatchApiOutput>> callback)
        {
            var json = _jsonService.Serialize(new RankedMatchApiInput
            {
                type = type
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("Games/NewRankedMatch2"), json);
            _pendingRequestService.Store(request);
            yield return request.SendWebRequest();
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle<NewRankedMatchApiOutput>(request));
        }

        public IEnumerator RejectFriendlyMatch(long requesterId, Action<HttpResponse> callback)
        {
            var json = _jsonService.Serialize(new RequesterApiInput
            {
                requesterId = requesterId
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("Games/RejectFriendlyMatch"), json);
            _pendingRequestService.Store(request);
            yield return request.SendWebRequest();
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle(request));
        }

        /// <summary>
        /// Only the game id is sent, with no message content or reason.
        /// </summary>
        public IEnumerator ReportGameChat(long gameId, Action<HttpResponse> callback)
        {
            var json = _jsonService.Serialize(new ReportChatApiInput
            {
                gameId = gameId
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("Games/ReportGameChat"), json);
            _pendingRequestService.Store(request);
            yield return request.SendWebRequest();
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle(request));
        }

        /// <summary>
        /// This call identifies the other player by friendId, while BlockFriendlyMatch,
        /// NewFriendlyMatch and RejectFriendlyMatch send a requesterId.
        /// </summary>
        public IEnumerator RequestFriendlyMatch(long friendId, Action<HttpResponse> callback)
        {
            var json = _jsonService.Serialize(new RequestFriendlyMatchApiInput
            {
                friendId = friendId
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("Games/RequestFriendlyMatch"), json);
            _pendingRequestService.Store(request);
            yield return request.SendWebRequest();
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle(request));
        }

        /// <summary>
        /// The message text is placed in the body unchanged, and any escaping is left to the JSON
        /// service.
        /// </summary>
        public IEnumerator SendGameMessage(string message, long gameId, Action<HttpResponse> callback)
        {
            var json = _jsonService.Serialize(new GameMessageApiInput
            {
                message = message,
                gameId = gameId
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("Games/SendGameMessage"), json);
            _pendingRequestService.Store(request);
            yield return request.SendWebRequest();
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle(request));
        }

        /// <summary>
        /// The answers arrive already encrypted as a string. This method only embeds that string in
        /// the outer JSON beside the game and round ids, so it travels as a string value, not a
        /// nested object.
        /// </summary>
        public IEnumerator SetMatchResult(string encryptedAnswersJson,
                                          long gameId,
                                          string roundId,
                                          Action<HttpResponse> callback)
        {
            var json = _jsonService.Serialize(new MatchResultApiInput
            {
                encryptedAnswersJson = encryptedAnswersJson,
                gameId = gameId,
                gameRoundId = roundId
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("Games/SetMatchResult"), json);
            _pendingRequestService.Store(request);
            yield return request.SendWebRequest();
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle(request));
        }

        /// <summary>
        /// It posts a one-space string instead of serialized JSON, sends no game or round id and is
        /// not registered with the pending-request service.
        /// </summary>
        public IEnumerator UseExtraTime(Action<HttpResponse> callback)
        {
            var request = _httpRequest.Post(_urlService.CreateUrl("Games/UseExtraTime"), " ");
            yield return request.SendWebRequest();
            callback(_httpResponseHandler.Handle(request));
        }

        /// <summary>
        /// Same request shape as UseExtraTime, against Games/UseHint.
        /// </summary>
        public IEnumerator UseHint(Action<HttpResponse> callback)
        {
            var request = _httpRequest.Post(_urlService.CreateUrl("Games/UseHint"), " ");
            yield return request.SendWebRequest();
            callback(_httpResponseHandler.Handle(request));
        }
    }
}
