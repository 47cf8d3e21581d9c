/*
 * Hosts the group tab as a page that shows either the group browser or the current group's page,
 * depending on whether the group service has a current group; if no group data has been attempted
 * yet, it fetches that data first. When a group is shown, the page connects the group hub. On each
 * later connect or reconnect, it clears the current group and rebuilds the page stack, and
 * IsSkippingGroupData can hold that refresh back and replay it later. Leaving a group disconnects
 * the hub and then resets the pages, while destroying the page only disconnects.
 */
using System;
using System.Threading.Tasks;
using Sysavan.Core;
using Sysavan.Core.Views.BottomNavigations;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.HomePage.Groups.Browse;
using Sysavan.Presentation.HomePage.Groups.Group;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Presentation.WebSocket;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Groups;
using Microsoft.AspNetCore.SignalR.Client;
using UnityEngine;
using Zenject;

namespace Sysavan.Presentation.HomePage.Groups
{
    public class GroupContainerUI : Page
    {
        public BrowseGroupUI browseGroupUI;
        public GroupUI groupUI;
        public HomePageUI homePageUI;

        private IApplicationService _applicationService;
        private IGroupHub _groupHub;
        private IGroupService _groupService;
        private HubCloseHandler _hubCloseHandler;
        private bool _isSkippingGroupData;
        private ServiceRunner _serviceRunner;

        /// <summary>
        /// Set when a hub-triggered refresh arrives while IsSkippingGroupData is true, so that the
        /// refresh can run once skipping ends.
        /// </summary>
        public bool IsAnyPendingGroupData { get; private set; }

        /// <summary>
        /// Turning skipping off replays a deferred refresh: a reconnect while skipping sets
        /// IsAnyPendingGroupData, and a later set to false then calls GetGroupDataOnHubConnection
        /// once. Setting true, or setting the current value again, only stores it.
        /// </summary>
        public bool IsSkippingGroupData
        {
            get => _isSkippingGroupData;
            set
            {
                if (_isSkippingGroupData == value) return;
                _isSkippingGroupData = value;

                if (value) return;

                if (!IsAnyPendingGroupData) return;

                GetGroupDataOnHubConnection();
            }
        }

        /// <summary>
        /// Zenject calls this with the services that the page logic below works through.
        /// </summary>
        [Inject]
        public void InjectServices(ServiceRunner serviceRunner, IGroupService groupService, IGroupHub groupHub,
            HubCloseHandler hubCloseHandler, IApplicationService applicationService)
        {
            _groupService = groupService;
            _serviceRunner = serviceRunner;
            _groupHub = groupHub;
            _hubCloseHandler = hubCloseHandler;
            _applicationService = applicationService;
        }

        /// <summary>
        /// Runs when the browser reports a join: it clears the current group with the flag set,
        /// then rebuilds the pages so the view is chosen again.
        /// </summary>
        public void JoinCurrentGroup()
        {
            _groupService.SetCurrentGroupToNull(true);

            ResetPagesToDefaultState();
        }

        /// <summary>
        /// The page reset runs only after the hub disconnect finishes, or at once if the hub is
        /// already disconnected.
        /// </summary>
        public void LeaveGroup()
        {
            DisbandGroupHubConnection(ResetPagesToDefaultState);
        }

        public void RefreshGroupEvent(long groupEventId)
        {
            groupUI.groupChatUI.RefreshGroupEvent(groupEventId);
        }

        public void RepopulateChatListView()
        {
            groupUI.groupChatUI.RepopulateChatListView();
        }

        /// <summary>
        /// Clears the current group, closes every page stacked above this one, then reopens the
        /// browser or the group page. The loop ends only when this page is on top, so each Close
        /// must take its page off the stack.
        /// </summary>
        public void ResetPagesToDefaultState()
        {
            _groupService.SetCurrentGroupToNull();

            while (true)
            {
                var page = stack.Peek();

                if (page == this) break;

                page.Close();
            }

            OpenBasedOnGroupStatus();
        }

        /// <summary>
        /// Opens this page first, then wires the child pages. A join, or a report of membership in
        /// another group, resets the pages; leaving disconnects the hub first.
        /// </summary>
        private void Awake()
        {
            Open();

            browseGroupUI.onJoinedGroup += JoinCurrentGroup;
            browseGroupUI.onYouAreInAnotherGroup += BrowseGroupUI_OnYouAreInAnotherGroup;

            groupUI.onLeftGroup += LeaveGroup;
        }

        private void BrowseGroupUI_OnYouAreInAnotherGroup()
        {
            _groupService.SetCurrentGroupToNull(true);

            ResetPagesToDefaultState();
        }

        /// <summary>
        /// Drops the hub from the close handler in every case. When the hub is already
        /// disconnected, it calls onDone straight away and leaves the handlers as they are.
        /// </summary>
        private async Task DisbandGroupHubConnection(Action onDone)
        {
            _hubCloseHandler.Remove(_groupHub);

            if (_groupHub.connection.State == HubConnectionState.Disconnected)
            {
                onDone?.Invoke();

                return;
            }

            // Unsubscribed before disconnecting, so this page's connect, reconnect and close
            // handlers do not run for the teardown.
            _groupHub.onConnect -= GroupHub_OnConnect;
            _groupHub.onReconnect -= GroupHub_OnReconnect;
            _groupHub.onClose -= GroupHub_OnClose;

            await _groupHub.Disconnect();

            onDone?.Invoke();
        }

        /// <summary>
        /// Does nothing unless the hub is fully disconnected, so repeated calls while it is
        /// connecting or connected start no second connection.
        /// </summary>
        private async Task EstablishGroupHubConnection()
        {
            if (_groupHub.connection.State != HubConnectionState.Disconnected) return;

            _hubCloseHandler.Add(_groupHub);

            // Each handler is removed before it is added, so it stays subscribed exactly once
            // however often this runs.
            _groupHub.onConnect -= GroupHub_OnConnect;
            _groupHub.onConnect += GroupHub_OnConnect;

            _groupHub.onReconnect -= GroupHub_OnReconnect;
            _groupHub.onReconnect += GroupHub_OnReconnect;

            _groupHub.onClose -= GroupHub_OnClose;
            _groupHub.onClose += GroupHub_OnClose;

            await _groupHub.Connect();
        }

        /// <summary>
        /// Runs GetData through the service runner; the callback stores the response in the
        /// captured local before onFinish reads it. Success or an AlreadyDone result calls onDone.
        /// A response flagged isHandled ends with nothing further. Any other failure shows a
        /// retry-or-cancel prompt, and retry starts the whole call again with the same onDone.
        /// </summary>
        private void GetGroupData(Action onDone)
        {
            ServiceResponse<GroupDataServiceOutput> serviceResponse =
                default;

            _serviceRunner
                .Run(_groupService.GetData(response => { serviceResponse = response; }))
                .onFinish = () =>
            {
                if (serviceResponse.isHandled) return true;

                if (serviceResponse.isSucceeded ||
                    serviceResponse.resultCode == Domain.Enums.ApiResultCode.AlreadyDone)
                {
                    onDone();

                    return true;
                }

                _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrCancel).onRetry = () => { GetGroupData(onDone); };

                return true;
            };
        }
        /// <summary>
        /// Hub-driven refresh: while skipping, it only records that a refresh is pending; otherwise
        /// it clears that flag, clears the current group and rebuilds the pages.
        /// </summary>
        private void GetGroupDataOnHubConnection()
        {
            if (IsSkippingGroupData)
            {
                IsAnyPendingGroupData = true;
                print("<color=\"orange\"><b>GetGroupDataOnHubConnection: </b> is pending</color>");
                return;
            }

            IsAnyPendingGroupData = false;
            print("<color=\"orange\"><b>GetGroupDataOnHubConnection: </b> is resolving</color>");

            _groupService.SetCurrentGroupToNull(true);

            ResetPagesToDefaultState();
        }

        private void GroupHub_OnClose(IHub hub, Exception error)
        {
        }

        /// <summary>
        /// The first connect is ignored; only later connects refresh the group data.
        /// </summary>
        private void GroupHub_OnConnect(Hub hub, bool initialConnect)
        {
            if (initialConnect) return;

            GetGroupDataOnHubConnection();
        }

        private void GroupHub_OnReconnect(Hub hub, string connectionId)
        {
            GetGroupDataOnHubConnection();
        }

        /// <summary>
        /// Disconnects the hub with no callback, so no page reset follows.
        /// </summary>
        private async void OnDestroy()
        {
            await DisbandGroupHubConnection(null);
        }

        /// <summary>
        /// With a current group, opens the group page and connects the hub. Without one, it opens
        /// the browser if group data was already attempted; otherwise it fetches the data and runs
        /// this check again once the fetch succeeds.
        /// </summary>
        private void OpenBasedOnGroupStatus()
        {
            if (_groupService.currentGroup == null)
            {
                if (_groupService.attemptedGroupData)
                {
                    browseGroupUI.Open(this);
                }
                else
                {
                    GetGroupData(OpenBasedOnGroupStatus);
                }
            }
            else
            {
                groupUI.Open(this);

                EstablishGroupHubConnection();
            }
        }

        private void PageNavigation_OnPageHide()
        {
        }

        /// <summary>
        /// When at least two pages are stacked, looks at the entry at index depth − 2 of the stack
        /// array. If that entry is a GroupUI with its chat active, the chat is told it is back on
        /// top. The unread counter on the group tab button is then set to zero.
        /// </summary>
        private void PageNavigation_OnPageShowed()
        {
            if (stack.depth > 1)
            {
                var groupUI = stack.ToArray()[stack.depth - 2] as GroupUI;

                if (groupUI && groupUI.isGroupChatUIActive)
                {
                    groupUI.groupChatUI.OnBringToTop();
                }
            }

            homePageUI.bottomNavigation.buttons[(int) BottomNavigation.Button.Group].unreadCounter.intValue = 0;
        }

        private void PageNavigation_OnPageShowing()
        {
        }

        /// <summary>
        /// True when more than two pages are on the stack.
        /// </summary>
        public override bool hasChild => stack.depth > 2;

        /// <summary>
        /// Only the initial open chooses a view; later opens leave the pages as they are.
        /// </summary>
        public override void OnOpen(bool initial)
        {
            if (initial != false)
            {
                OpenBasedOnGroupStatus();

                return;
            }
        }

        /// <summary>
        /// Back handling: when a child page is on top, only that page closes. The base close runs
        /// only when this page itself is on top.
        /// </summary>
        protected override void CloseQuery()
        {
            var page = stack.Peek() as Page;

            if (page == this)
            {
                base.CloseQuery();

                return;
            }

            page.Close();
        }

        protected override void OnClose()
        {
            print("Closing");
            
            base.OnClose();
        }
    }
}
