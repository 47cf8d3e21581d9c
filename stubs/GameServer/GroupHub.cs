// Stand-in for the game's server: the group hub (/signalr/group), push-only; each connection joins its user's group.
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;

namespace GameServer
{
    public class GroupHub : Hub
    {
        readonly State _state;

        public GroupHub(State state) => _state = state;

        public override async Task OnConnectedAsync()
        {
            var http = Context.GetHttpContext();
            string header = http.Request.Headers.Authorization, token = header?.StartsWith("Bearer ") == true ? header.Substring(7).Trim() : (string)http.Request.Query["access_token"];
            Group group;
            lock (_state)
            {
                var account = _state.AccountByAccessToken(token);
                if (account == null)
                {
                    Context.Abort();
                    return;
                }
                _state.groupHubConnections[Context.ConnectionId] = account.details.id;
                group = _state.GroupOfUser(account.details.id);
            }
            if (group == null)
                return;
            await Groups.AddToGroupAsync(Context.ConnectionId, State.GroupHubName(group.id));
            lock (_state)
                _state.PushToGroup(group.id, "OnlineMemberCountChanges", _state.OnlineMemberCount(group));
        }

        public override Task OnDisconnectedAsync(Exception exception)
        {
            lock (_state)
                if (_state.groupHubConnections.Remove(Context.ConnectionId, out var userId) && _state.GroupOfUser(userId) is Group group)
                    _state.PushToGroup(group.id, "OnlineMemberCountChanges", _state.OnlineMemberCount(group));
            return Task.CompletedTask;
        }
    }
}
