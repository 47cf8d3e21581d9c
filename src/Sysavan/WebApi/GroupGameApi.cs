/*
 * Wraps the group-game endpoints of the web API as coroutines that each build one HTTP request,
 * wait for it, and pass the parsed result to a callback. POST bodies come from serializing a small
 * input object with the JSON service. URLs come from the URL service. The response handler turns
 * the finished request into an HttpResponse, typed where the endpoint returns data. SetReadyState,
 * StartSearching and StopSearching also register their request with the pending-request service
 * before sending and ask it to drop the request once it succeeds. The other methods skip that
 * step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sysavan.Core.Json;
using Sysavan.Domain.Enums;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.GroupGames;

namespace Sysavan.WebApi
{
    public class GroupGameApi : IGroupGameApi
    {
        /// <summary>
        /// Builds the GET and POST requests. Every method here gets a fresh request from it.
        /// </summary>
        private readonly IHttpRequest _httpRequest;
        private readonly IHttpResponseHandler _httpResponseHandler;
        private readonly IJsonService _jsonService;
        /// <summary>
        /// Only SetReadyState, StartSearching and StopSearching use this service.
        /// </summary>
        private readonly IPendingRequestService _pendingRequestService;
        private readonly IUrlService _urlService;

        public GroupGameApi(IHttpRequest httpRequest,
            IUrlService urlService,
            IJsonService jsonService,
            IHttpResponseHandler httpResponseHandler,
            IPendingRequestService pendingRequestService)
        {
            _httpRequest = httpRequest;
            _urlService = urlService;
            _jsonService = jsonService;
            _httpResponseHandler = httpResponseHandler;
            _pendingRequestService = pendingRequestService;
        }


        /// <summary>
        /// Like every method in this class, the body runs only when the caller first advances the
        /// returned enumerator. Nothing is serialized or sent until the method is started as a
        /// coroutine.
        /// </summary>
        public IEnumerator ConfirmStartGame(long roundId, Action<HttpResponse> callback)
        {
            string jsonContent = _jsonService.Serialize(new ConfirmStartGameApiInput
            {
                roundId = roundId
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("GroupGames/ConfirmStartGame"), jsonContent);
            // Suspends the coroutine until the send completes. The callback below runs only after
            // that, and never if the coroutine is stopped first.
            yield return request.SendWebRequest();

            // The callback is invoked without a null check. A null callback throws here, after the
            // request has already reached the server.
            callback(_httpResponseHandler.Handle(request));
        }

        /// <summary>
        /// Takes no arguments and returns the same output type as GetGameHistory.
        /// </summary>
        public IEnumerator GetCurrentGame(Action<HttpResponse<GroupGameApiOutput>> callback)
        {
            var url = _urlService.CreateUrl("GroupGames/GetCurrentGame");
            var request = _httpRequest.Get(url);
            yield return request.SendWebRequest();

            callback(_httpResponseHandler.Handle<GroupGameApiOutput>(request));
        }

        public IEnumerator GetGameHistories(Action<HttpResponse<IEnumerable<GroupGameHistoryApiOutput>>> callback)
        {
            var url = _urlService.CreateUrl("GroupGames/GetGameHistories");
            var request = _httpRequest.Get(url);
            yield return request.SendWebRequest();

            // The handler is asked for the whole list as an IEnumerable rather than an array.
            callback(_httpResponseHandler.Handle<IEnumerable<GroupGameHistoryApiOutput>>(request));
        }

        public IEnumerator GetGameHistory(long gameId, Action<HttpResponse<GroupGameApiOutput>> callback)
        {
            // The game id travels as a "gameId" name–value pair in decimal text, so 42 becomes
            // "42".
            var request = _httpRequest.Get(_urlService.CreateUrl("GroupGames/GetGameHistory"), "gameId", gameId.ToString());
            yield return request.SendWebRequest();

            callback(_httpResponseHandler.Handle<GroupGameApiOutput>(request));
        }

        public IEnumerator GetGroupState(Action<HttpResponse<GroupStateApiOutput>> callback)
        {
            var url = _urlService.CreateUrl("GroupGames/GetGroupState");
            var request = _httpRequest.Get(url);
            yield return request.SendWebRequest();

            callback(_httpResponseHandler.Handle<GroupStateApiOutput>(request));
        }

        public IEnumerator GetTurnDetails(long roundId, long userId, Action<HttpResponse<TurnDetailsApiOutput>> callback)
        {
            // Two name–value pairs are passed in this order, for example roundId 7 and userId 15
            // give "roundId"="7" and "userId"="15".
            var request = _httpRequest.Get(
                _urlService.CreateUrl("GroupGames/GetTurnDetails"),
                "roundId", roundId.ToString(),
                "userId", userId.ToString());
            yield return request.SendWebRequest();

            callback(_httpResponseHandler.Handle<TurnDetailsApiOutput>(request));
        }

        /// <summary>
        /// The encrypted answer string is placed in the body unchanged. questionUniqueKey is sent
        /// under the field name uniqueKey.
        /// </summary>
        public IEnumerator PlayGame(string encryptedAnswerJson, long roundId, string questionUniqueKey,
            Action<HttpResponse<PlayApiOutput>> callback)
        {
            string jsonContent = _jsonService.Serialize(new PlayGameApiInput
            {
                encryptedAnswerJson = encryptedAnswerJson,
                roundId = roundId,
                uniqueKey = questionUniqueKey
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("GroupGames/PlayGame"), jsonContent);
            yield return request.SendWebRequest();

            callback(_httpResponseHandler.Handle<PlayApiOutput>(request));
        }

        public IEnumerator SetReadyState(bool isReady, Action<HttpResponse> callback)
        {
            string jsonContent = _jsonService.Serialize(new SetReadyStateApiInput {isReady = isReady});
            var request = _httpRequest.Post(_urlService.CreateUrl("GroupGames/SetReadyState"), jsonContent);
            // The request is stored before it is sent, so the pending-request service holds it for
            // the whole time it is in flight.
            _pendingRequestService.Store(request);

            yield return request.SendWebRequest();

            // This runs before the callback, so a successful request is already dropped from the
            // service by the time the caller sees the result. A failed one is left for that
            // service to deal with.
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle(request));
        }

        public IEnumerator StartGame(Category category, Action<HttpResponse<StartGameApiOutput>> callback)
        {
            string jsonContent = _jsonService.Serialize(new StartGameApiInput
            {
                category = category
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("GroupGames/StartGame"), jsonContent);
            yield return request.SendWebRequest();

            callback(_httpResponseHandler.Handle<StartGameApiOutput>(request));
        }


        public IEnumerator StartSearching(long[] userIds, Action<HttpResponse> callback)
        {
            // The id array is handed to the serializer as given. An empty or null array is not
            // checked here.
            string jsonContent = _jsonService.Serialize(new StartSearchingApiInput
            {
                userIds = userIds
            });
            var request = _httpRequest.Post(_urlService.CreateUrl("GroupGames/StartSearching"), jsonContent);
            _pendingRequestService.Store(request);

            yield return request.SendWebRequest();

            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle(request));
        }

        public IEnumerator StopSearching(Action<HttpResponse> callback)
        {
            // UnityWebRequest does not send content of POST method without setting up DownloadHandler, 
            // Unity local library divides JSON with length less than 4 as empty and 
            // skips writing its content to the body (DownloadHandlerBuffer.cs)
            const string jsonContent = " ";
            // The single-space body is what gets posted, instead of an empty string or an empty
            // JSON object.
            var request = _httpRequest.Post(_urlService.CreateUrl("GroupGames/StopSearching"), jsonContent);
            _pendingRequestService.Store(request);

            yield return request.SendWebRequest();

            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle(request));
        }
    }
}
