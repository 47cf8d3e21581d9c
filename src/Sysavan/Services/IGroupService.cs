/*
 * Contract for group membership, chat, donations and rankings. Creating, joining, leaving,
 * kicking, role changes and join requests each return an enumerator to be stepped as a coroutine,
 * and each passes its ServiceResponse to a callback. Chat calls identify messages by a long group
 * chat id and send a MessageModel. The same kind of id is used for donations and join decisions.
 * Alongside these calls the service exposes local state: the current group data, the user's role
 * in it, and an attemptedGroupData flag. SetCurrentGroupToNull clears that state synchronously and
 * takes an optional flag that defaults to false.
 */
using System;
using System.Collections;
using Sysavan.Domain.Enums;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Groups;
using Sysavan.Services.Models.Messaging;

namespace Sysavan.Services
{
    public interface IGroupService
    {
        bool attemptedGroupData { get; }
        GroupDataServiceOutput currentGroup { get; }
        /// <summary>
        /// Unlike currentGroup, this role has a setter and is nullable, so callers can change or
        /// clear it without replacing the group data.
        /// </summary>
        GroupRole? currentGroupUserRole { get; set; }
        IEnumerator ChangeGroupRole(GroupRole role, long userId, Action<ServiceResponse> callback);
        IEnumerator Create(CreateGroupServiceInput input, Action<ServiceResponse<CreateGroupServiceOutput>> callback);
        IEnumerator DeleteMessage(long groupChatId, Action<ServiceResponse> callback);
        IEnumerator Donate(long groupChatId, GroupDonationType donationType, Action<ServiceResponse<DonateServiceOutput>> callback);
        IEnumerator Edit(EditGroupServiceInput input, Action<ServiceResponse> callback);
        IEnumerator GetData(Action<ServiceResponse<GroupDataServiceOutput>> callback);
        IEnumerator GetDetails(long groupId, Action<ServiceResponse<GroupDetailsServiceOutput>> callback);
        IEnumerator GetNearbyGroupsByScore(Action<ServiceResponse<GroupsByScoreServiceOutput[]>> callback);
        IEnumerator GetNearbyGroupsByWin(Action<ServiceResponse<GroupsByScoreServiceOutput[]>> callback);
        IEnumerator GetRandomGroups(Action<ServiceResponse<GroupServiceOutput[]>> callback);
        /// <summary>
        /// The top rankings take a PageIndex and the nearby ones take none; score and win rankings
        /// share the GroupsByScoreServiceOutput element type.
        /// </summary>
        IEnumerator GetTopGroupsByScore(PageIndex pageIndex, Action<ServiceResponse<GroupsByScoreServiceOutput[]>> callback);
        IEnumerator GetTopGroupsByWin(PageIndex pageIndex, Action<ServiceResponse<GroupsByScoreServiceOutput[]>> callback);
        IEnumerator Join(long groupId, Action<ServiceResponse<GroupDataServiceOutput>> callback);
        IEnumerator Kick(long userId, Action<ServiceResponse> callback);
        IEnumerator Leave(Action<ServiceResponse> callback);
        IEnumerator ReportMessage(long groupChatId, Action<ServiceResponse> callback);
        IEnumerator RequestDonation(GroupDonationType donation, Action<ServiceResponse<RequestDonationServiceOutput>> callback);
        IEnumerator RequestJoining(long groupId, string message, Action<ServiceResponse> callback);
        IEnumerator Search(SearchGroupServiceInput input, Action<ServiceResponse<GroupServiceOutput[]>> callback);
        IEnumerator SendMessage(MessageModel message, Action<ServiceResponse<SendMessageServiceOutput>> callback);
        void SetCurrentGroupToNull(bool resetAttempt = false);
        IEnumerator SetJoiningResult(bool accepted, long groupChatId, Action<ServiceResponse> callback);
    }
}
