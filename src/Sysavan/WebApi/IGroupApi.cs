/*
 * Declares the group endpoints as coroutine calls with callback results. They cover creating,
 * editing, searching, joining and leaving groups, managing members and roles, group chat,
 * donations and rankings. Calls that act on the caller's own group, such as Leave, SendMessage or
 * GetData, take no group id. Join, GetDetails and RequestJoining name the group explicitly.
 * Message moderation, donating and join decisions are keyed by a groupChatId rather than a group
 * id.
 */
using System.Collections;
using Sysavan.Domain.Enums;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Groups;

namespace Sysavan.WebApi
{
    public interface IGroupApi
    {
        IEnumerator ChangeGroupRole(GroupRole role, long userId, System.Action<HttpResponse> callback);
        IEnumerator Create(CreateGroupApiInput input, System.Action<HttpResponse<CreateGroupApiOutput>> callback);
        IEnumerator DeleteMessage(long groupChatId, System.Action<HttpResponse> callback);
        IEnumerator Donate(long groupChatId, System.Action<HttpResponse<DonateApiOutput>> callback);
        IEnumerator Edit(EditGroupApiInput input, System.Action<HttpResponse> callback);
        IEnumerator GetData(System.Action<HttpResponse<GroupDataApiOutput>> callback);
        IEnumerator GetDetails(long groupId, System.Action<HttpResponse<GroupDetailsApiOutput>> callback);
        IEnumerator GetRandomGroups(System.Action<HttpResponse<GroupApiOutput[]>> callback);
        /// <summary>
        /// Join returns the same GroupDataApiOutput payload type as GetData.
        /// </summary>
        IEnumerator Join(long groupId, System.Action<HttpResponse<GroupDataApiOutput>> callback);
        IEnumerator Kick(long userId, System.Action<HttpResponse> callback);
        IEnumerator Leave(System.Action<HttpResponse> callback);
        IEnumerator ReportMessage(long groupChatId, System.Action<HttpResponse> callback);
        IEnumerator RequestDonation(GroupDonationType donation, System.Action<HttpResponse<RequestDonationApiOutput>> callback);
        IEnumerator RequestJoining(long groupId, string message, System.Action<HttpResponse> callback);
        IEnumerator Search(SearchGroupApiInput input, System.Action<HttpResponse<GroupApiOutput[]>> callback);
        IEnumerator SendMessage(string message, System.Action<HttpResponse<SendMessageApiOutput>> callback);
        IEnumerator SetJoiningResult(bool accepted, long groupChatId, System.Action<HttpResponse> callback);

        /// <summary>
        /// All four ranking calls return GroupsByScoreApiOutput arrays, including the win-based
        /// ones; the top lists take a PageIndex, and the nearby lists take no arguments.
        /// </summary>
        IEnumerator GetNearbyGroupsByScore(System.Action<HttpResponse<GroupsByScoreApiOutput[]>> callback);
        IEnumerator GetNearbyGroupsByWin(System.Action<HttpResponse<GroupsByScoreApiOutput[]>> callback);
        IEnumerator GetTopGroupsByScore(PageIndex pageIndex, System.Action<HttpResponse<GroupsByScoreApiOutput[]>> callback);
        IEnumerator GetTopGroupsByWin(PageIndex pageIndex, System.Action<HttpResponse<GroupsByScoreApiOutput[]>> callback);
    }
}
