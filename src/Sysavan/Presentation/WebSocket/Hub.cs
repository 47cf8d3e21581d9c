/*
 * Base class for the SignalR hubs. Initialize builds a WebSockets connection to
 * {hostAddress}/signalr/{name}, wires the close and reconnect callbacks, then lets the subclass
 * register its server methods. Connect and Disconnect use that connection, so Initialize must run
 * first. Every lifecycle event is re-raised on the main thread through MainThreadDispatcher. The
 * access token is fetched from IUserTokenService each time the client asks for one.
 */
using Sysavan.Services;
using Sysavan.WebApi.Infrastructure;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Sysavan.Presentation.WebSocket
{
    public abstract class Hub : IHub
    {
        protected readonly MainThreadDispatcher _mainThreadDispatcher;

        readonly ServerSettings _serverSettings;
        readonly IUserTokenService _userTokenService;
        /// <summary>
        /// Separates the first successful connect from later ones for the bool passed to onConnect.
        /// </summary>
        bool _hasConnected;

        public HubConnection connection { get; private set; }
        public string name { get; protected set; }

        public event Action<Hub, Exception> onClose;
        public event Action<Hub, bool> onConnect;
        public event Action<Hub, string> onReconnect;

        public Hub(ServerSettings serverSettings, MainThreadDispatcher mainThreadDispatcher, IUserTokenService userTokenService)
        {
            _serverSettings = serverSettings;
            _mainThreadDispatcher = mainThreadDispatcher;
            _userTokenService = userTokenService;
        }

        /// <summary>
        /// Returns false without trying unless the state is Disconnected. Otherwise it retries
        /// StartAsync every 5 seconds until a call stops throwing, then returns true.
        /// </summary>
        public async Task<bool> Connect()
        {
            if (connection.State != HubConnectionState.Disconnected)
                return false;

            while (true)
            {
                try
                {
                    await connection.StartAsync();
                    if (connection.State == HubConnectionState.Connected)
                    {
                        // initialConnect is captured before _hasConnected is set, because the
                        // queued lambda runs later on the main thread and would otherwise read
                        // true.
                        var initialConnect = !_hasConnected;
                        _mainThreadDispatcher.Enqueue(() => onConnect?.Invoke(this, initialConnect));
                        _hasConnected = true;
                    }

                    return true;
                }
                catch { await Task.Delay(5000); }
            }
        }

        public async Task Disconnect()
        {
            await connection.StopAsync();
        }

        public void Initialize()
        {
            // Automatic reconnect retries after 0, 1, 2 and 3 seconds; when all four attempts
            // fail, the connection closes and Closed fires.
            connection = new HubConnectionBuilder()
                .WithUrl(CreateUrl(name), HttpTransportType.WebSockets, options =>
                {
                    // The token is read on each request, so a refreshed token is picked up, and a
                    // null tokens object yields a null access token.
                    options.AccessTokenProvider = async () => await Task.FromResult(_userTokenService.tokens?.accessToken);
                    OnHubInitializing(options);
                })
                .WithAutomaticReconnect(new TimeSpan[] { TimeSpan.Zero, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(3) })
                .Build();

            // Closed fires off the main thread. The error is null when the close comes from
            // StopAsync, and HubCloseHandler uses that to decide whether to reconnect.
            connection.Closed += error =>
            {
                Debug.LogWarning($"SignalR closed, error: {error?.Message}");
                _mainThreadDispatcher.Enqueue(() => onClose?.Invoke(this, error));
                return Task.CompletedTask;
            };

            connection.Reconnected += connectionId =>
            {
                _mainThreadDispatcher.Enqueue(() => onReconnect?.Invoke(this, connectionId));
                return Task.CompletedTask;
            };

            RegisterEvents();
        }

        protected string CreateUrl(string hubName)
        {
            return $"{_serverSettings.hostAddress}/signalr/{hubName}";
        }

        protected abstract void RegisterEvents();

        /// <summary>
        /// Lets a subclass adjust the connection options after the token provider has been set.
        /// </summary>
        protected virtual void OnHubInitializing(HttpConnectionOptions options)
        {

        }
    }
}
