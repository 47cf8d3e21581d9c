/*
 * Turns server pushes on a SignalR connection into C# events raised through a main-thread
 * dispatcher. The constructor hands the server settings, dispatcher and token service to the base
 * Hub and sets the inherited name to "game". OnHubInitializing adds a device-identifier header to
 * the connection options, and RegisterEvents binds each server method name to a handler on
 * connection. Each handler captures the pushed arguments and, when the matching event has
 * subscribers, queues the raise on the dispatcher instead of raising it from the SignalR callback
 * itself.
 */
using System;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.WebSocket.Models;
using Sysavan.Services;
using Sysavan.WebApi.Infrastructure;
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.AspNetCore.SignalR.Client;
using UnityEngine;

namespace Sysavan.Presentation.WebSocket
{
    public class GameHub : Hub, IGameHub
    {
        #region methods

        public GameHub(ServerSettings serverSettings,
            MainThreadDispatcher mainThreadDispatcher,
            IUserTokenService userTokenService) : base(serverSettings, mainThreadDispatcher, userTokenService)
        {
            // Runs after the base constructor, so the inherited name becomes "game" only once that
            // constructor has finished.
            name = "game";
        }

        protected override void OnHubInitializing(HttpConnectionOptions options)
        {
            // Adds the Unity device identifier as a UniqueId HTTP header on the connection. Add on
            // the header dictionary throws ArgumentException if a UniqueId entry already exists,
            // so the options must arrive without one.
            options.Headers.Add("UniqueId", SystemInfo.deviceUniqueIdentifier);
        }

        protected override void RegisterEvents()
        {
            // Each On call binds a server method name, which must match the server's spelling
            // exactly. It uses the lambda's parameter types to deserialize the pushed arguments.
            connection.On("Disconnect",
                           () =>
                           {
                               // The outer check skips queuing when nobody is subscribed. The
                               // inner ?. still guards the raise, because the last subscriber may
                               // leave between queuing and the dispatcher running the action.
                               if (onDisconnect != null)
                                   _mainThreadDispatcher.Enqueue(() => onDisconnect?.Invoke());
                           });

            // For a push of GameUpdated with 42, gameId is 42 and the closure keeps it;
            // subscribers later receive onGameUpdated(42) from the dispatcher.
            connection.On("GameUpdated",
                           (long gameId) =>
                           {
                               if (onGameUpdated != null)
                                   _mainThreadDispatcher.Enqueue(() => onGameUpdated?.Invoke(gameId));
                           });

            connection.On("JoinedGroup",
                           () =>
                           {
                               if (onJoinedGroup != null)
                                   _mainThreadDispatcher.Enqueue(() => onJoinedGroup?.Invoke());
                           });

            connection.On("KickedFromGroup",
                           () =>
                           {
                               if (onKickedFromGroup != null)
                                   _mainThreadDispatcher.Enqueue(() => onKickedFromGroup?.Invoke());
                           });

            connection.On("News",
                           () =>
                           {
                               if (onNews != null)
                                   _mainThreadDispatcher.Enqueue(() => onNews?.Invoke());
                           });

            connection.On("RejectFriendlyMatch",
                           (long rejecterUserId) =>
                           {
                               if (onRejectFriendlyMatch != null)
                                   _mainThreadDispatcher.Enqueue(() => onRejectFriendlyMatch?.Invoke(rejecterUserId));
                           });

            connection.On("ReportReplied",
                           (ReportType reportType) =>
                           {
                               if (onReportReplied != null)
                                   _mainThreadDispatcher.Enqueue(() => onReportReplied?.Invoke(reportType));
                           });

            connection.On("RequestFriendlyMatch",
                           (RequestFriendlyMatchModel model) =>
                           {
                               if (onRequestFriendlyMatch != null)
                                   _mainThreadDispatcher.Enqueue(() => onRequestFriendlyMatch?.Invoke(model));
                           });

            // Two arguments are bound by position: the game id first, then the message text.
            connection.On("GameMessage",
                           (long gameId, string message) =>
                           {
                               if (onGameMessage != null)
                                   _mainThreadDispatcher.Enqueue(() => onGameMessage?.Invoke(gameId, message));
                           });

            // The four finish-time handlers follow the same pattern, split by friendly or ranked
            // game and by winner or loser, and each passes only the game id.
            connection.On("FinishedFriendlyGameTimeForWinner",
                           (long gameId) =>
                           {
                               if (onFinishedFriendlyGameTimeForWinner != null)
                                   _mainThreadDispatcher
                                       .Enqueue(() => onFinishedFriendlyGameTimeForWinner?.Invoke(gameId));
                           });

            connection.On("FinishedFriendlyGameTimeForLoser",
                           (long gameId) =>
                           {
                               if (onFinishedFriendlyGameTimeForLoser != null)
                                   _mainThreadDispatcher
                                       .Enqueue(() => onFinishedFriendlyGameTimeForLoser?.Invoke(gameId));
                           });

            connection.On("FinishedRankedGameTimeForWinner",
                           (long gameId) =>
                           {
                               if (onFinishedRankedGameTimeForWinner != null)
                                   _mainThreadDispatcher
                                       .Enqueue(() => onFinishedRankedGameTimeForWinner?.Invoke(gameId));
                           });

            connection.On("FinishedRankedGameTimeForLoser",
                           (long gameId) =>
                           {
                               if (onFinishedRankedGameTimeForLoser != null)
                                   _mainThreadDispatcher
                                       .Enqueue(() => onFinishedRankedGameTimeForLoser?.Invoke(gameId));
                           });
            
            connection.On("UserDetailsUpdated",
                           (UserDetailsModel userDetails) =>
                           {
                               if (onUserDetailsUpdated != null)
                                   _mainThreadDispatcher
                                       .Enqueue(() => onUserDetailsUpdated?.Invoke(userDetails));
                           });
        }
        #endregion

        #region events

        /// <summary>
        /// Events declared here can be raised only inside this class, and every raise is in the
        /// queued actions above. Subscribers therefore run when the dispatcher drains its queue,
        /// never directly on a SignalR callback.
        /// </summary>
        public event Action onDisconnect;

        public event Action<long> onGameUpdated;

        public event Action onJoinedGroup;

        public event Action onKickedFromGroup;

        public event Action onNews;

        public event Action<long> onRejectFriendlyMatch;

        public event Action<ReportType> onReportReplied;

        public event Action<RequestFriendlyMatchModel> onRequestFriendlyMatch;

        public event Action<long, string> onGameMessage;

        public event Action<long> onFinishedRankedGameTimeForWinner;

        public event Action<long> onFinishedRankedGameTimeForLoser;

        public event Action<long> onFinishedFriendlyGameTimeForWinner;

        public event Action<long> onFinishedFriendlyGameTimeForLoser;

        public event Action<UserDetailsModel> onUserDetailsUpdated;
        #endregion
    }
}
