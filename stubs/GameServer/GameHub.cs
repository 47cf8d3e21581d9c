// Stand-in for the game's server: the game hub (/signalr/game), its pushes to a user, and the turn clock.
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace GameServer
{
    public class GameHub : Hub
    {
        readonly State _state;

        public GameHub(State state) => _state = state;

        public static void Map(WebApplication app, State state)
        {
            app.MapHub<GameHub>("/signalr/game");
            state.gameHub = app.Services.GetRequiredService<IHubContext<GameHub>>();
            var clock = new System.Threading.Timer(_ => { lock (state) GamesEndpoints.CheckTimeouts(state, State.Now); }, null, 1000, 1000);
            app.Lifetime.ApplicationStopping.Register(() => clock.Dispose());
        }

        public static string UserGroup(long userId) => "user-" + userId;

        public static void PushToUser(State state, long userId, string method, params object[] args) =>
            state.gameHub?.Clients.Group(UserGroup(userId)).SendCoreAsync(method, args);

        public static void PushToAll(State state, string method, params object[] args) =>
            state.gameHub?.Clients.All.SendCoreAsync(method, args);

        public override async Task OnConnectedAsync()
        {
            var request = Context.GetHttpContext().Request;
            string token = request.Query["access_token"], header = request.Headers.Authorization, deviceId = request.Headers["UniqueId"];
            if (string.IsNullOrEmpty(token) && header != null && header.StartsWith("Bearer "))
                token = header.Substring(7).Trim();
            Account account;
            lock (_state)
            {
                account = _state.AccountByAccessToken(token);
                if (account != null)
                {
                    account.lastDeviceId = string.IsNullOrEmpty(deviceId) ? account.lastDeviceId : deviceId;
                    _state.gameHubConnections[Context.ConnectionId] = account.details.id;
                }
            }
            if (account == null)
            {
                Context.Abort();
                return;
            }
            await Groups.AddToGroupAsync(Context.ConnectionId, UserGroup(account.details.id));
        }

        public override Task OnDisconnectedAsync(Exception exception)
        {
            lock (_state)
                _state.gameHubConnections.Remove(Context.ConnectionId);
            return Task.CompletedTask;
        }
    }
}
