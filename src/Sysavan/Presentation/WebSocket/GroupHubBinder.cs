/*
 * Applies group hub events to the cached current group in IGroupService and to the group UI. Bind
 * and Unbind pair like in the game binder, and SetGroupContainer must be called before events
 * arrive because most handlers use _groupContainerUI. Six of the eight handlers ignore events
 * while no current group is loaded. A new message is deserialized, dropped if its id is already
 * known, and appended. It then runs through the role, search-started, search-stopped and
 * game-started checks in that order. The first check that returns true skips the unread counter
 * and the row refresh.
 */
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using Sysavan.Core.Json;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.HomePage.Groups;
using Sysavan.Presentation.HomePage.Groups.Games;
using Sysavan.Presentation.HomePage.Groups.Games.Status;
using Sysavan.Presentation.Notifications;
using Sysavan.Presentation.WebSocket.Models;
using Sysavan.Services;
using Sysavan.Services.Models.Groups;
using Sysavan.WebApi.Models.Groups;
using UnityEngine;

namespace Sysavan.Presentation.WebSocket
{
    public class GroupHubBinder
    {
        readonly IAccountService _accountService;
        readonly IGroupEventsService _groupEventsService;
        readonly IGroupHub _groupHub;
        readonly IGroupService _groupService;
        readonly HubCloseHandler _hubCloseHandler;
        readonly IJsonService _jsonService;
        readonly IStartupService _startupService;
        GroupContainerUI _groupContainerUI;

        public GroupHubBinder(HubCloseHandler hubCloseHandler, IGroupHub groupHub, IGroupService groupService, IGroupEventsService groupEventsService, IAccountService accountService, IJsonService jsonService, IStartupService startupService)
        {
            _hubCloseHandler = hubCloseHandler;
            _groupHub = groupHub;
            _groupService = groupService;
            _groupEventsService = groupEventsService;
            _accountService = accountService;
            _jsonService = jsonService;
            _startupService = startupService;
        }

        public void Bind()
        {
            _groupHub.onDonate += OnDonate;
            _groupHub.onGroupDeleted += OnGroupDeleted;
            _groupHub.onGroupEdited += OnGroupEdited;
            _groupHub.onGroupGameUpdated += OnGroupGameUpdated;
            _groupHub.onMessageDeleted += OnMessageDeleted;
            _groupHub.onNewMessage += OnNewMessage;
            _groupHub.onMemberCountChanges += OnMemberCountChanges;
            _groupHub.onOnlineMemberCountChanges += OnOnlineMemberCountChanges;
        }

        public void SetGroupContainer(GroupContainerUI groupContainerUI)
        {
            _groupContainerUI = groupContainerUI;
        }

        public void Unbind()
        {
            _groupHub.onDonate -= OnDonate;
            _groupHub.onGroupDeleted -= OnGroupDeleted;
            _groupHub.onGroupEdited -= OnGroupEdited;
            _groupHub.onGroupGameUpdated -= OnGroupGameUpdated;
            _groupHub.onMessageDeleted -= OnMessageDeleted;
            _groupHub.onNewMessage -= OnNewMessage;
            _groupHub.onMemberCountChanges -= OnMemberCountChanges;
            _groupHub.onOnlineMemberCountChanges -= OnOnlineMemberCountChanges;
        }

        /// <summary>
        /// Returns true only for a role-change payload about the current user. In that case it
        /// updates the cached role and repopulates the chat list. Role changes for other members
        /// return false and fall through to the normal counter and refresh.
        /// </summary>
        bool CheckIfCanApplyCurrentUserRole(GroupEventServiceOutput model)
        {
            var changeRoleGroupEvent = model.data as Services.Models.Groups.Events.ChangeRoleGroupEvent;
            if (changeRoleGroupEvent == null)
                return false;

            if (changeRoleGroupEvent.user.id == _accountService.userId)
            {
                _groupService.currentGroupUserRole = changeRoleGroupEvent.newGroupRole;
                _groupContainerUI.RepopulateChatListView();
                return true;
            }

            return false;
        }

        /// <summary>
        /// The chat list is repopulated for any search-started event. Returns true only when the
        /// group page is the active root page, GroupGameUI is on top and the searcher is someone
        /// else, and then it refetches the game state.
        /// </summary>
        bool CheckIfGameSearchStarted(GroupEventServiceOutput model)
        {
            if (model.type != GroupEventType.GroupGameSearching)
                return false;

            _groupContainerUI.RepopulateChatListView();

            var activeRootPage = _groupContainerUI.homePageUI.GetActiveRootPage();
            if (activeRootPage != _groupContainerUI)
                return false;

            if (activeRootPage.stack.Peek().GetType() == typeof(GroupGameUI))
            {
                // The user who started the search gets false here, so for them the event still
                // reaches the counter update and the row refresh.
                if (model.data.user.id == _accountService.userId)
                    return false;

                _groupContainerUI.groupUI.groupGameUI.GetGroupGameState();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Works like the search-started check without the own-user exception: a stop by anyone
        /// refetches the game state while GroupGameUI is on top.
        /// </summary>
        bool CheckIfGameSearchStopped(GroupEventServiceOutput model)
        {
            if (model.type != GroupEventType.GroupGameStopSearching)
                return false;

            _groupContainerUI.RepopulateChatListView();

            var activeRootPage = _groupContainerUI.homePageUI.GetActiveRootPage();
            if (activeRootPage != _groupContainerUI)
                return false;

            if (activeRootPage.stack.Peek().GetType() != typeof(GroupGameUI))
                return false;

            _groupContainerUI.groupUI.groupGameUI.GetGroupGameState();
            return true;
        }

        /// <summary>
        /// Returns true only when GroupGameUI is on top of the active group page. In every other
        /// case it shows a green notification and returns false, so the counter and row refresh
        /// still happen.
        /// </summary>
        bool CheckIfGameStarted(GroupEventServiceOutput model)
        {
            if (model.type != GroupEventType.GroupGameStarted)
                return false;

            _groupContainerUI.RepopulateChatListView();

            var activeRootPage = _groupContainerUI.homePageUI.GetActiveRootPage();
            if (activeRootPage != _groupContainerUI)
            {
                NotificationManager.Enqueue(NotificationColor.Green, "بازی گروهی آغاز شد");
                return false;
            }

            if (activeRootPage.stack.Peek().GetType() == typeof(GroupGameUI))
            {
                _groupContainerUI.groupUI.groupGameUI.GetGroupGameState();
                return true;
            }
            else
            {
                NotificationManager.Enqueue(NotificationColor.Green, "بازی گروهی آغاز شد");
                return false;
            }
        }

        void OnDonate(GroupEventApiOutput groupEvent)
        {
            if (_groupService.currentGroup == null)
                return;

            var serviceGroupEvent = _groupEventsService.DeserializeGroupEvent(groupEvent);
            // Upserts by id: a donation event already in the list is replaced in place, and an
            // unknown one is appended. The row for that id is then refreshed either way.
            var eventIndex = _groupService.currentGroup.events.FindIndex((GroupEventServiceOutput c) => c.id == serviceGroupEvent.id);
            if (eventIndex == -1)
            {
                _groupService.currentGroup.events.Add(serviceGroupEvent);
            }
            else
            {
                _groupService.currentGroup.events[eventIndex] = serviceGroupEvent;
            }
            _groupContainerUI.RefreshGroupEvent(serviceGroupEvent.id);

            // Donate events are expected to carry a RequestDonationGroupEvent payload, since this
            // direct cast throws on any other type.
            var model = (Services.Models.Groups.Events.RequestDonationGroupEvent)serviceGroupEvent.data;
            // Only the member who requested the donation is credited locally, by the amount from
            // startup settings; for example, with donatingCoinAmount 50 a coin donation adds 50
            // coins.
            if (model.user.id != _accountService.userId)
                return;

            // A donation type other than Coin or Energy changes no balance.
            switch (model.donationType)
            {
                case GroupDonationType.Coin:
                    _accountService.data.coins += _startupService.gameData.settings.donatingCoinAmount;
                    break;
                case GroupDonationType.Energy:
                    _accountService.data.energies += _startupService.gameData.settings.donatingEnergyAmount;
                    break;
            }
        }

        void OnGroupDeleted(string message)
        {
            // Resets the group pages and shows the server's message in an error box.
            _groupContainerUI.ResetPagesToDefaultState();
            DialogBoxManager.Get<MessageBox>().Open("خطا", message, 9, MessageType.Error);
            // The hub is removed from HubCloseHandler before Disconnect. Its onClose then no
            // longer reaches that handler, which would otherwise reconnect on an error close.
            _hubCloseHandler.Remove(_groupHub);
            _groupHub.Disconnect().ContinueWith(task =>
            {
            });
        }

        void OnGroupEdited(GroupEditModel model)
        {
            if (_groupService.currentGroup == null)
                return;

            // Only title and badge are written to the cached group; this handler triggers no UI
            // refresh.
            _groupService.currentGroup.title = model.title;
            _groupService.currentGroup.badge = model.badge;
        }

        /// <summary>
        /// Refetches the live group game only when the group page is active, GroupGameStatusUI is
        /// on top, and that view is not in History mode, so a history view is never replaced by the
        /// current game.
        /// </summary>
        void OnGroupGameUpdated()
        {
            var activeRootPage = _groupContainerUI.homePageUI.GetActiveRootPage();
            if (activeRootPage != _groupContainerUI)
                return;

            if (activeRootPage.stack.Peek().GetType() != typeof(GroupGameStatusUI))
                return;

            if (_groupContainerUI.groupUI.groupGameUI.groupGameStatusUI.viewMode == GroupGameStatusViewMode.History)
                return;

            _groupContainerUI.groupUI.groupGameUI.groupGameStatusUI.GetCurrentGame();
        }

        void OnMemberCountChanges(int count)
        {
            if (_groupService.currentGroup == null)
                return;

            _groupService.currentGroup.memberCount = count;
        }

        void OnMessageDeleted(long groupChatId)
        {
            if (_groupService.currentGroup == null)
                return;

            // Ids not in the cached list are ignored. Otherwise the event is removed and the row
            // for that id is refreshed.
            var serviceGroupEvent = _groupService.currentGroup.events.Find((GroupEventServiceOutput c) => c.id == groupChatId);
            if (serviceGroupEvent == null)
                return;

            _groupService.currentGroup.events.Remove(serviceGroupEvent);
            _groupContainerUI.RefreshGroupEvent(groupChatId);
        }

        void OnNewMessage(GroupEventApiOutput model)
        {
            if (_groupService.currentGroup == null)
                return;

            var serviceGroupEvent = _groupEventsService.DeserializeGroupEvent(model);
            var eventIndex = _groupService.currentGroup.events.FindIndex((GroupEventServiceOutput c) => c.id == serviceGroupEvent.id);
            // A duplicate id is dropped entirely, so a message delivered twice is never added
            // again and never bumps the counter.
            if (eventIndex != -1)
                return;

            // The event is appended before the checks run, so the list already holds it when a
            // check repopulates the chat view.
            _groupService.currentGroup.events.Add(serviceGroupEvent);

            if (CheckIfCanApplyCurrentUserRole(serviceGroupEvent))
                return;

            if (CheckIfGameSearchStarted(serviceGroupEvent))
                return;

            if (CheckIfGameSearchStopped(serviceGroupEvent))
                return;

            if (CheckIfGameStarted(serviceGroupEvent))
                return;

            UpdateGroupNewMessageCounter();
            _groupContainerUI.RefreshGroupEvent(serviceGroupEvent.id);
        }

        void OnOnlineMemberCountChanges(int count)
        {
            if (_groupService.currentGroup == null)
                return;

            _groupService.currentGroup.onlineMemberCount = count;
        }

        /// <summary>
        /// Bumps the unread badge on the fourth bottom navigation button (index 3), but only while
        /// the group page is not the active root page.
        /// </summary>
        void UpdateGroupNewMessageCounter()
        {
            if (_groupContainerUI.homePageUI.GetActiveRootPage() == _groupContainerUI)
                return;

            _groupContainerUI.homePageUI.bottomNavigation.buttons[3].unreadCounter.intValue++;
        }
    }
}
