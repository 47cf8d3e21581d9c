/*
 * Group chat hub that registers eight server methods on the SignalR connection and re-raises each
 * of them as a C# event on the main thread. Each callback first checks for subscribers on the
 * connection's thread, so events with no listener are never queued. It then enqueues the
 * invocation on MainThreadDispatcher with a second ?. check, because the event is read again only
 * when the queued action runs.
 */
using Sysavan.Services;
using Microsoft.AspNetCore.SignalR.Client;
using System;

namespace Sysavan.Presentation.WebSocket
{
    public class GroupHub : Hub, IGroupHub
    {
        /// <summary>
        /// Raised with the raw API event; subscribers such as GroupHubBinder deserialize it into a
        /// service model themselves.
        /// </summary>
        public event Action<WebApi.Models.Groups.GroupEventApiOutput> onDonate;

        public event Action<string> onGroupDeleted;

        public event Action<Models.GroupEditModel> onGroupEdited;

        public event Action onGroupGameUpdated;

        public event Action<int> onMemberCountChanges;

        public event Action<long> onMessageDeleted;

        public event Action<WebApi.Models.Groups.GroupEventApiOutput> onNewMessage;

        public event Action<int> onOnlineMemberCountChanges;

        public GroupHub(WebApi.Infrastructure.ServerSettings serverSettings, MainThreadDispatcher mainThreadDispatcher, IUserTokenService userTokenService) : base(serverSettings, mainThreadDispatcher, userTokenService)
        {
            // The name becomes the URL segment, giving {hostAddress}/signalr/group. It must be set
            // here because Hub.Initialize reads it when it builds the connection.
            name = "group";
        }

        /// <summary>
        /// Hub.Initialize calls this after building the connection. Each string must match the
        /// server method name, and the lambda parameter types decide how the payload is
        /// deserialized.
        /// </summary>
        protected override void RegisterEvents()
        {
            connection.On("Donate", (WebApi.Models.Groups.GroupEventApiOutput groupChatEvent) =>
            {
                if (onDonate != null)
                    _mainThreadDispatcher.Enqueue(() => onDonate?.Invoke(groupChatEvent));
            });

            connection.On("GroupDeleted", (string message) =>
            {
                if (onGroupDeleted != null)
                    _mainThreadDispatcher.Enqueue(() => onGroupDeleted?.Invoke(message));
            });

            connection.On("GroupEdited", (Models.GroupEditModel model) =>
            {
                if (onGroupEdited != null)
                    _mainThreadDispatcher.Enqueue(() => onGroupEdited?.Invoke(model));
            });

            connection.On("GroupGameUpdated", () =>
            {
                if (onGroupGameUpdated != null)
                    _mainThreadDispatcher.Enqueue(() => onGroupGameUpdated?.Invoke());
            });

            connection.On("MessageDeleted", (long groupChatId) =>
            {
                if (onMessageDeleted != null)
                    _mainThreadDispatcher.Enqueue(() => onMessageDeleted?.Invoke(groupChatId));
            });

            connection.On("MemberCountChanges", (int count) =>
            {
                if (onMemberCountChanges != null)
                    _mainThreadDispatcher.Enqueue(() => onMemberCountChanges?.Invoke(count));
            });

            connection.On("OnlineMemberCountChanges", (int count) =>
            {
                if (onOnlineMemberCountChanges != null)
                    _mainThreadDispatcher.Enqueue(() => onOnlineMemberCountChanges?.Invoke(count));
            });

            connection.On("NewMessage", (WebApi.Models.Groups.GroupEventApiOutput groupChatEvent) =>
            {
                if (onNewMessage != null)
                    _mainThreadDispatcher.Enqueue(() => onNewMessage?.Invoke(groupChatEvent));
            });
        }
    }
}
