/*
 * Group hub contract. On top of the base hub, it raises events for donations, new and deleted
 * messages, group edits and deletion, group game updates, and member or online-member count
 * changes.
 */
using System;
using Sysavan.Presentation.WebSocket.Models;
using Sysavan.WebApi.Models.Groups;

namespace Sysavan.Presentation.WebSocket
{
    public interface IGroupHub : IHub
    {
        event Action<GroupEventApiOutput> onDonate;
        event Action<string> onGroupDeleted;
        event Action<GroupEditModel> onGroupEdited;
        event Action onGroupGameUpdated;
        event Action<int> onMemberCountChanges;
        event Action<long> onMessageDeleted;
        event Action<GroupEventApiOutput> onNewMessage;
        event Action<int> onOnlineMemberCountChanges;
    }
}
