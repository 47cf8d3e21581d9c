/*
 * Runs the group page. A tab container drives page navigation between a search page and the group
 * chat page, and the header info view follows the current group's title, badge and member counts
 * through change events subscribed in Open. The profile and game buttons fetch group details or
 * game state through the service runner, hide this page and open the profile or game page. Closing
 * the profile restores the tabs and the chat. Start finds the GroupChatUI on the chat page and
 * gives it a reference back to this page so the chat can ask for a details refresh.
 */
using System;
using Sysavan.Core;
using Sysavan.Core.Views.PageNavigations;
using Sysavan.Core.Views.Tabs;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.GroupViews;
using Sysavan.Presentation.HomePage.Groups.Browse.Search;
using Sysavan.Presentation.HomePage.Groups.Browse.Search.Profile;
using Sysavan.Presentation.HomePage.Groups.Games;
using Sysavan.Presentation.HomePage.Groups.Group.Chat;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Groups;
using Sysavan.Services.Models.GroupGames;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Groups.Group
{
    public class GroupUI : Page
    {
        public GroupContainerUI groupContainerUI;
        public Button groupGameButton;
        public GroupGameUI groupGameUI;
        public GroupInfoView groupInfoView;
        public Button groupProfileButton;
        public GroupProfileUI groupProfileUI;
        public PageNavigation pageNavigation;
        public SearchGroupUI searchGroupUI;
        public TabContainer tabContainer;

        /// <summary>
        /// Index of the page inside pageNavigation.pages. The page-showing switch and the isXActive
        /// properties compare against this, so it must match the page order.
        /// </summary>
        private const int GroupChatUIIndex = 1;
        private const int SearchGroupUIIndex = 0;
        private IGroupGameService _groupGameService;
        private IGroupService _groupService;
        private ServiceRunner _serviceRunner;
        /// <summary>
        /// Stays null until Start finds it on the chat page.
        /// </summary>
        public GroupChatUI groupChatUI { get; private set; }
        public bool isGroupChatUIActive => pageNavigation.activePageIndex == GroupChatUIIndex;

        public bool isSearchGroupUIActive => pageNavigation.activePageIndex == SearchGroupUIIndex;

        /// <summary>
        /// Reads the service's current group each time, so it is null when the user has no group.
        /// </summary>
        private GroupDataServiceOutput _group => _groupService.currentGroup;

        public event Action onLeftGroup;

        [Inject]
        public void InjectServices(ServiceRunner serviceRunner, IGroupService groupService,
            IGroupGameService groupGameService)
        {
            _serviceRunner = serviceRunner;
            _groupService = groupService;
            _groupGameService = groupGameService;
        }

        /// <summary>
        /// Re-fetches details for the current group, which must be non-null when this is called. A
        /// success that leaves currentGroup null means the membership was removed: a no-retry
        /// prompt is shown and onLeftGroup fires when it closes. Any other success refreshes the
        /// header and the chat. AlreadyDone shows a no-retry prompt and resets the container's
        /// pages when it closes. Other failures show the default prompt, and its retry runs this
        /// method again.
        /// </summary>
        public void UpdateGroupDetails()
        {
            ServiceResponse<GroupDetailsServiceOutput> serviceResponse = null;
            _serviceRunner.Run(
                _groupService.GetDetails(_group.id,
                    response => { serviceResponse = response; })).onFinish = () =>
                    {
                        if (serviceResponse.isHandled)
                            return true;
                        if (serviceResponse.isSucceeded)
                        {
                            if (_groupService.currentGroup == null)
                            {
                                // This copies onLeftGroup's handlers as they are at this moment,
                                // which is null if there are none.
                                _serviceRunner.Prompt("عضویتت در گروه لغو شده", RetryMode.NoRetry).onClose =
                                    onLeftGroup;
                                return true;
                            }
                            else
                            {
                                Refresh();
                                groupChatUI.RefreshChatListView();
                                return true;
                            }
                        }

                        else if (serviceResponse.resultCode == ApiResultCode.AlreadyDone)
                        {
                            _serviceRunner.Prompt("چنین گروهی وجود نداره", RetryMode.NoRetry)
                                .onClose = groupContainerUI.ResetPagesToDefaultState;
                            return true;
                        }

                        _serviceRunner.Prompt(serviceResponse).onRetry += () => { UpdateGroupDetails(); };
                        return true;
                    };
        }

        /// <summary>
        /// Same response handling as UpdateGroupDetails. The difference is that a success opens the
        /// profile page with the fetched details and hides both the tabs and the chat canvas.
        /// </summary>
        private void GetGroupDetails()
        {
            ServiceResponse<GroupDetailsServiceOutput> serviceResponse = null;
            _serviceRunner.Run(
                _groupService.GetDetails(_group.id,
                    response => { serviceResponse = response; })).onFinish = () =>
                    {
                        if (serviceResponse.isHandled)
                            return true;
                        if (serviceResponse.isSucceeded)
                        {
                            if (_groupService.currentGroup == null)
                            {
                                _serviceRunner.Prompt("عضویتت در گروه لغو شده", RetryMode.NoRetry).onClose =
                                    onLeftGroup;
                                return true;
                            }
                            else
                            {
                                groupProfileUI.Open(this,
                                    serviceResponse.output);
                                Hide();
                                groupChatUI.Hide();
                                return true;
                            }
                        }

                        else if (serviceResponse.resultCode == ApiResultCode.AlreadyDone)
                        {
                            _serviceRunner.Prompt("چنین گروهی وجود نداره", RetryMode.NoRetry)
                                .onClose = groupContainerUI.ResetPagesToDefaultState;
                            return true;
                        }

                        _serviceRunner.Prompt(serviceResponse).onRetry += () => { GetGroupDetails(); };
                        return true;
                    };
        }

        private void GroupGameButton_OnClick()
        {
            AudioPlayer.instance.Play("AudioClick");
            GetGroupState();

            // A local function so the prompt's retry can call it again directly.
            void GetGroupState()
            {
                ServiceResponse<GroupStateServiceOutput> serviceResponse = null;
                _serviceRunner.Run(
                        _groupGameService.GetGroupState(
                            response => { serviceResponse = response; }))
                    .onFinish = () =>
                    {
                        if (serviceResponse.isHandled)
                            return true;
                        {
                            if (serviceResponse.isSucceeded)
                            {
                                // Deactivates this page and tells the container to skip group
                                // data. The game page is opened once with only the parent, and
                                // then again with a status chosen from the server state. A state
                                // not listed in the switch gets only the first open.
                                gameObject.SetActive(false);
                                groupContainerUI.IsSkippingGroupData = true;
                                groupGameUI.Open(this);


                                switch (serviceResponse.output.state)
                                {
                                    case GroupGameState.Idle:
                                        groupGameUI.Open(this, GroupGameStatus.SelectUsers,
                                            serviceResponse.output);
                                        break;
                                    case GroupGameState.Searching:
                                        groupGameUI.Open(this,
                                            GroupGameStatus.Search, serviceResponse.output);
                                        break;
                                    case GroupGameState.HasGame:
                                        groupGameUI.Open(this,
                                            GroupGameStatus.ActiveGame, serviceResponse.output);
                                        break;
                                }

                                return true;
                            }
                        }

                        // Reached when the response is neither handled nor successful. Retry
                        // fetches the state again.
                        _serviceRunner.Prompt(serviceResponse).onRetry = GetGroupState;

                        return true;
                    };
            }
        }

        private void GroupProfileButton_OnClick()
        {
            GetGroupDetails();
            AudioPlayer.instance.Play("AudioClick");
        }

        private void Hide()
        {
            tabContainer.gameObject.SetActive(false);
        }

        /// <summary>
        /// These handlers ignore the new value passed in and read the field back from the current
        /// group.
        /// </summary>
        private void OnBadgeChanged(int oldValue, int newValue)
        {
            groupInfoView.badge = _group.badge;
        }

        private void OnMemberCountChanged(int oldValue, int newValue)
        {
            groupInfoView.memberCount = _groupService.currentGroup.memberCount;
        }

        private void OnOnlineMemberCountChanged(int oldValue, int newValue)
        {
            groupInfoView.onlineMemberCount = _groupService.currentGroup.onlineMemberCount;
        }

        private void OnTitleChanged(string oldValue, string newValue)
        {
            groupInfoView.displayName = _group.title;
        }

        /// <summary>
        /// Forwards the page-showing notification to the OnActivate of the page that is becoming
        /// visible. Other indices are only logged.
        /// </summary>
        private void PageNavigation_OnPageShowing(int activePageIndex)
        {
            print(activePageIndex);
            switch (activePageIndex)
            {
                case SearchGroupUIIndex:
                    searchGroupUI.OnActivate();
                    break;
                case GroupChatUIIndex:
                    groupChatUI.OnActivate();
                    break;
            }
        }

        private void Refresh()
        {
            groupInfoView.Set(_group.title,
                _group.badge,
                _group.score,
                _group.memberCount,
                _group.onlineMemberCount);
        }

        /// <summary>
        /// Hides the tabs while the search page shows a group profile, and shows them again when
        /// that profile closes.
        /// </summary>
        private void SearchGroupUI_OnGroupProfile(bool opened)
        {
            if (opened)
            {
                Hide();
            }
            else
            {
                Show();
            }
        }

        private void Show()
        {
            tabContainer.gameObject.SetActive(true);
        }

        private void Start()
        {
            pageNavigation.onPageShowing += PageNavigation_OnPageShowing;

            // Gives the search page this page as its parent.
            searchGroupUI.SetParentPage(this);
            searchGroupUI.onGroupProfile += SearchGroupUI_OnGroupProfile;

            groupChatUI = pageNavigation.pages[GroupChatUIIndex].GetComponent<GroupChatUI>();
            groupChatUI.groupUI = this;

            tabContainer.onSelect += TabContainer_OnSelect;
            tabContainer.Initialize();
            groupProfileButton.onClick.AddListener(GroupProfileButton_OnClick);
            groupGameButton.onClick.AddListener(GroupGameButton_OnClick);
            groupProfileUI.onGroupEdited += Refresh;
            // Adds onLeftGroup's handlers as they are when Start runs. The delegate is copied, so
            // subscribers added later are not forwarded.
            groupProfileUI.onLeftGroup += onLeftGroup;
            // Returning from the profile reloads the chat and shows both the tabs and the chat
            // canvas again, undoing what GetGroupDetails hid.
            groupProfileUI.onClose += () =>
            {
                groupChatUI.RefreshChatListView();
                Show();
                groupChatUI.Show();
            };
        }

        /// <summary>
        /// Both branches navigate to the selected tab. The click sound plays only for a non-initial
        /// selection whose transition was not skipped.
        /// </summary>
        private void TabContainer_OnSelect(bool initial, bool transitionSkipped)
        {
            if (initial)
            {
                pageNavigation.NavigateToPage(tabContainer.selectedIndex);
                return;
            }

            pageNavigation.NavigateToPage(tabContainer.selectedIndex);

            if (initial == false && transitionSkipped == false)
                AudioPlayer.instance.Play("AudioClick");
        }

        /// <summary>
        /// On the first open, the active page gets its OnActivate only if the tab container is
        /// already initialized. On later opens, the skip flag set when the game page was opened is
        /// cleared.
        /// </summary>
        public override void OnOpen(bool initial)
        {
            Show();
            gameObject.SetActive(true);
            if (initial)
            {
                if (tabContainer.initialized)
                    PageNavigation_OnPageShowing(pageNavigation.activePageIndex);
            } 
            else
                groupContainerUI.IsSkippingGroupData = false;
        }

        /// <summary>
        /// Requires a current group. Removing each handler before adding it keeps exactly one
        /// subscription to the group's change events across repeated opens, and Refresh then fills
        /// the header.
        /// </summary>
        public void Open(IPage parent)
        {
            base.Open(parent);
            _group.titleChanged -= OnTitleChanged;
            _group.titleChanged += OnTitleChanged;
            _group.badgeChanged -= OnBadgeChanged;
            _group.badgeChanged += OnBadgeChanged;
            _group.memberCountChanged -= OnMemberCountChanged;
            _group.memberCountChanged += OnMemberCountChanged;
            _group.onlineMemberCountChanged -= OnOnlineMemberCountChanged;
            _group.onlineMemberCountChanged += OnOnlineMemberCountChanged;
            Refresh();
        }

        protected override void CloseQuery()
        {
            base.CloseQuery();
        }

        /// <summary>
        /// Deactivates the GameObject before the base close logic runs.
        /// </summary>
        protected override void OnClose()
        {
            gameObject.SetActive(false);
            base.OnClose();
        }
    }
}
