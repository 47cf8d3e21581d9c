/*
 * Client wrappers for the server's Groups endpoints, built the same way as the game calls. Each
 * method builds its URL through the URL service, and for posts a JSON body, then yields until the
 * request finishes and passes the handled response to the callback. Every POST except Search is
 * registered with the pending-request service before sending and offered for deletion afterwards;
 * none of the GETs are. Create, Edit and Search serialize the caller's input object directly,
 * while the other posts wrap their arguments in a small input type. No per-call state is kept, so
 * concurrent calls share only the injected services.
 */
namespace Sysavan.WebApi
{
    using System;
    using System.Collections;
    using Sysavan.Core.Json;
    using Sysavan.Domain.Enums;
    using Sysavan.WebApi.Infrastructure;
    using Sysavan.WebApi.Models.Groups;
    using UnityEngine.Networking;

    public class GroupApi : IGroupApi
    {
        private readonly IHttpRequest _httpRequest;
        private readonly IHttpResponseHandler _httpResponseHandler;
        private readonly IJsonService _jsonService;
        /// <summary>
        /// Used by the state-changing posts only; the lookups and Search bypass it.
        /// </summary>
        private readonly IPendingRequestService _pendingRequestService;
        private readonly IUrlService _urlService;

        public GroupApi(IHttpRequest httpRequest,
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
        /// The role enum and target user id travel together, and the body names no group.
        /// </summary>
        public IEnumerator ChangeGroupRole(GroupRole role, long userId, Action<HttpResponse> callback)
        {
            var json = _jsonService.Serialize(new ChangeGroupRoleApiInput
            {
                role = role,
                userId = userId
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("Groups/ChangeGroupRole"), json);
            // Registering before sending means a coroutine stopped mid-flight leaves the request
            // in the pending store.
            _pendingRequestService.Store(request);
            // Execution resumes here only once the request has finished.
            yield return request.SendWebRequest();
            // Runs before the callback, so response handlers see the pending store already
            // updated.
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle(request));
        }

        /// <summary>
        /// The whole caller-supplied input is serialized, so what reaches the server is governed by
        /// that type and the JSON service; the reply is parsed as CreateGroupApiOutput.
        /// </summary>
        public IEnumerator Create(CreateGroupApiInput input, Action<HttpResponse<CreateGroupApiOutput>> callback)
        {
            var json = _jsonService.Serialize(input);
            var request = _httpRequest.Post(_urlService.CreateUrl("Groups/Create"), json);
            _pendingRequestService.Store(request);
            yield return request.SendWebRequest();
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle<CreateGroupApiOutput>(request));
        }

        /// <summary>
        /// The message is identified only by its group chat id, and the response is untyped.
        /// </summary>
        public IEnumerator DeleteMessage(long groupChatId, Action<HttpResponse> callback)
        {
            var json = _jsonService.Serialize(new DeleteMessageApiInput
            {
                groupChatId = groupChatId
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("Groups/DeleteMessage"), json);
            _pendingRequestService.Store(request);
            yield return request.SendWebRequest();
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle(request));
        }

        /// <summary>
        /// Posts the group chat id to Groups/Donate and returns a typed DonateApiOutput rather than
        /// a bare success response.
        /// </summary>
        public IEnumerator Donate(long groupChatId, Action<HttpResponse<DonateApiOutput>> callback)
        {
            var json = _jsonService.Serialize(new DeleteMessageApiInput
            {
                groupChatId = groupChatId
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("Groups/Donate"), json);
            _pendingRequestService.Store(request);
            yield return request.SendWebRequest();
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle<DonateApiOutput>(request));
        }

        /// <summary>
        /// Like Create, it serializes the caller's object directly, but the response carries no
        /// typed payload.
        /// </summary>
        public IEnumerator Edit(EditGroupApiInput input, Action<HttpResponse> callback)
        {
            var json = _jsonService.Serialize(input);
            var request = _httpRequest.Post(_urlService.CreateUrl("Groups/Edit"), json);
            _pendingRequestService.Store(request);
            yield return request.SendWebRequest();
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle(request));
        }

        /// <summary>
        /// Takes no id; the request carries only the Groups/GetGroupData URL, and the result type
        /// matches what Join returns.
        /// </summary>
        public IEnumerator GetData(Action<HttpResponse<GroupDataApiOutput>> callback)
        {
            var request = _httpRequest.Get(_urlService.CreateUrl("Groups/GetGroupData"));
            yield return request.SendWebRequest();
            callback(_httpResponseHandler.Handle<GroupDataApiOutput>(request));
        }

        /// <summary>
        /// Looks up a group by id; for group 7 the Get helper receives the pair ("groupId", "7").
        /// </summary>
        public IEnumerator GetDetails(long groupId, Action<HttpResponse<GroupDetailsApiOutput>> callback)
        {
            var request = _httpRequest.Get(_urlService.CreateUrl("Groups/GetDetails"), "groupId", $"{groupId}");
            yield return request.SendWebRequest();
            callback(_httpResponseHandler.Handle<GroupDetailsApiOutput>(request));
        }

        /// <summary>
        /// Both nearby lookups return GroupsByScoreApiOutput arrays, and only the endpoint path
        /// differs.
        /// </summary>
        public IEnumerator GetNearbyGroupsByScore(Action<HttpResponse<GroupsByScoreApiOutput[]>> callback)
        {
            var request = _httpRequest.Get(_urlService.CreateUrl("Groups/GetNearbyGroupsOrderedByScore"));
            yield return request.SendWebRequest();
            callback(_httpResponseHandler.Handle<GroupsByScoreApiOutput[]>(request));
        }

        public IEnumerator GetNearbyGroupsByWin(Action<HttpResponse<GroupsByScoreApiOutput[]>> callback)
        {
            var request = _httpRequest.Get(_urlService.CreateUrl("Groups/GetNearbyGroupsOrderedByWin"));
            yield return request.SendWebRequest();
            callback(_httpResponseHandler.Handle<GroupsByScoreApiOutput[]>(request));
        }

        /// <summary>
        /// Returns GroupApiOutput entries, the same type Search yields, not the by-score type.
        /// </summary>
        public IEnumerator GetRandomGroups(Action<HttpResponse<GroupApiOutput[]>> callback)
        {
            var request = _httpRequest.Get(_urlService.CreateUrl("Groups/GetRandomGroups"));
            yield return request.SendWebRequest();
            callback(_httpResponseHandler.Handle<GroupApiOutput[]>(request));
        }

        /// <summary>
        /// The page enum goes out as its integer value under the capitalized key "Page", so a
        /// member with value 2 is sent as "2".
        /// </summary>
        public IEnumerator GetTopGroupsByScore(PageIndex pageIndex, Action<HttpResponse<GroupsByScoreApiOutput[]>> callback)
        {
            var request = _httpRequest.Get(_urlService.CreateUrl("Groups/GetTopGroupsOrderedByScore"), "Page", $"{(int) pageIndex}");
            yield return request.SendWebRequest();
            callback(_httpResponseHandler.Handle<GroupsByScoreApiOutput[]>(request));
        }

        /// <summary>
        /// Same paging and result type as GetTopGroupsByScore, against the by-win endpoint.
        /// </summary>
        public IEnumerator GetTopGroupsByWin(PageIndex pageIndex, Action<HttpResponse<GroupsByScoreApiOutput[]>> callback)
        {
            var request = _httpRequest.Get(_urlService.CreateUrl("Groups/GetTopGroupsOrderedByWin"), "Page", $"{(int) pageIndex}");
            yield return request.SendWebRequest();
            callback(_httpResponseHandler.Handle<GroupsByScoreApiOutput[]>(request));
        }

        /// <summary>
        /// A successful join returns group data of the same type as GetData, so the caller receives
        /// it directly.
        /// </summary>
        public IEnumerator Join(long groupId, Action<HttpResponse<GroupDataApiOutput>> callback)
        {
            var json = _jsonService.Serialize(new JoinGroupApiInput
            {
                groupId = groupId
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("Groups/Join"), json);
            _pendingRequestService.Store(request);
            yield return request.SendWebRequest();
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle<GroupDataApiOutput>(request));
        }

        /// <summary>
        /// Only the target user id is sent, and the response is untyped.
        /// </summary>
        public IEnumerator Kick(long userId, Action<HttpResponse> callback)
        {
            var json = _jsonService.Serialize(new KickApiInput
            {
                userId = userId
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("Groups/Kick"), json);
            _pendingRequestService.Store(request);
            yield return request.SendWebRequest();
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle(request));
        }

        /// <summary>
        /// Posts a one-space string rather than JSON because there are no arguments, and the
        /// request is still tracked as pending.
        /// </summary>
        public IEnumerator Leave(Action<HttpResponse> callback)
        {
            var request = _httpRequest.Post(_urlService.CreateUrl("Groups/Leave"), " ");
            _pendingRequestService.Store(request);
            yield return request.SendWebRequest();
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle(request));
        }

        /// <summary>
        /// The endpoint path is Groups/ReportChat, and the body carries only the group chat id.
        /// </summary>
        public IEnumerator ReportMessage(long groupChatId, Action<HttpResponse> callback)
        {
            var json = _jsonService.Serialize(new ReportMessageApiInput
            {
                groupChatId = groupChatId
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("Groups/ReportChat"), json);
            _pendingRequestService.Store(request);
            yield return request.SendWebRequest();
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle(request));
        }

        /// <summary>
        /// The donation type is sent in a field named donationType, and the reply is parsed as
        /// RequestDonationApiOutput.
        /// </summary>
        public IEnumerator RequestDonation(GroupDonationType donation,
                                           Action<HttpResponse<RequestDonationApiOutput>> callback)
        {
            var json = _jsonService.Serialize(new RequestDonationApiInput
            {
                donationType = donation
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("Groups/RequestDonation"), json);
            _pendingRequestService.Store(request);
            yield return request.SendWebRequest();
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle<RequestDonationApiOutput>(request));
        }

        /// <summary>
        /// The message travels with the group id in the same body; its content is not checked here.
        /// </summary>
        public IEnumerator RequestJoining(long groupId, string message, Action<HttpResponse> callback)
        {
            var json = _jsonService.Serialize(new RequestJoiningGroupApiInput
            {
                groupId = groupId,
                message = message
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("Groups/RequestJoining"), json);
            _pendingRequestService.Store(request);
            yield return request.SendWebRequest();
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle(request));
        }

        /// <summary>
        /// This is the one POST in this class that is not registered with the pending-request
        /// service, so it behaves like the read-only lookups.
        /// </summary>
        public IEnumerator Search(SearchGroupApiInput input,
                                  Action<HttpResponse<GroupApiOutput[]>> callback)
        {
            var json = _jsonService.Serialize(input);
            var request = _httpRequest.Post(_urlService.CreateUrl("Groups/Search"), json);
            yield return request.SendWebRequest();
            callback(_httpResponseHandler.Handle<GroupApiOutput[]>(request));
        }

        /// <summary>
        /// No group id is sent; only the text goes in the body, and the reply is parsed as
        /// SendMessageApiOutput.
        /// </summary>
        public IEnumerator SendMessage(string message, Action<HttpResponse<SendMessageApiOutput>> callback)
        {
            var json = _jsonService.Serialize(new SendMessageApiInput
            {
                message = message
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("Groups/SendMessage"), json);
            _pendingRequestService.Store(request);
            yield return request.SendWebRequest();
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle<SendMessageApiOutput>(request));
        }

        /// <summary>
        /// Answers a join request identified by its group chat id; accepted is forwarded unchanged,
        /// whether true or false.
        /// </summary>
        public IEnumerator SetJoiningResult(bool accepted, long groupChatId, Action<HttpResponse> callback)
        {
            var json = _jsonService.Serialize(new SetJoinGroupResultApiInput
            {
                accepted = accepted,
                groupChatId = groupChatId
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("Groups/SetJoiningResult"), json);
            _pendingRequestService.Store(request);
            yield return request.SendWebRequest();
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle(request));
        }
    }
}
