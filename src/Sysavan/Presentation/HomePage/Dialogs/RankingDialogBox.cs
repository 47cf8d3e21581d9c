/*
 * Shows a ranking dialog with two parent tabs, one for user rankings and one for group rankings.
 * Each side has its own tab strip for the criterion (level, score or donation for users; score or
 * wins for groups) and a dropdown that picks a top list or a nearby list. Every choice ends in
 * ChooseUserSubRanking or ChooseGroupSubRanking, which hide the list and dispatch through a
 * criterion switch to one GetTop or GetNear fetcher. Each fetcher runs a service call through the
 * ServiceRunner, maps the output to RankModel or GroupModel rows in onFinish, and fills the scroll
 * controller. Top lists load later pages when the scroller reports data indices 50, 100 and 150,
 * guarded by the shared _pages flags. Clicking a row opens a user dialog or fetches group details,
 * except for the player's own user or group.
 */
using Sysavan.Core.Dialogs;
using Sysavan.Core.Views.PageNavigations;
using Sysavan.Core.Views.Tabs;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.HomePage.Groups.Browse.Search.Profile;
using Sysavan.Presentation.HomePage.Groups.Ranking;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Groups;
using Sysavan.Services.Models.Users;
using Sysavan.WebApi.Models.Users;
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Dialogs
{
    /// <summary>
    /// Derives from DialogBox and overrides its Awake, Start and Escape hooks. Services arrive
    /// through InjectServices, not a constructor, and every fetch and click handler below depends
    /// on them.
    /// </summary>
    public class RankingDialogBox : DialogBox
    {

        private IApplicationService _applicationService;
        private IUsersService _userService;
        private IAccountService _accountService;
        private IGroupService _groupService;
        /// <summary>
        /// Criterion of the group list, set only by OpenGroupScoreRanking and OpenGroupWinRanking.
        /// Until one of them runs it holds the enum's default value, and ChooseGroupSubRanking
        /// switches on whatever it holds.
        /// </summary>
        private GroupRankViewMode _groupRankViewMode;
        /// <summary>
        /// Criterion of the user list, set only by the three Open*Ranking user methods.
        /// GetNextUserPage and ChooseUserSubRanking read it to pick which service to call.
        /// </summary>
        private UserRankViewMode _userRankViewMode;
        private ServiceRunner _serviceRunner;
        private DiContainer _diContainer;
        private IStartupService _startupService;
        /// <summary>
        /// Page indices of pageNavigationParent, matched in PageNavigation_OnPageShowingParent: 0
        /// shows the user side, 1 the group side.
        /// </summary>
        public const int UserIndex = 0;
        public const int GroupIndex = 1;
        /// <summary>
        /// Tab indices of tabContainer, matched against tabContainer.selectedIndex in
        /// UserTabContainer_OnSelect. They must follow the order of the tabs in that container.
        /// </summary>
        public const int LevelUserSubRankingUIIndex = 0;
        public const int ScoreUserSubRankingUIIndex = 1;
        public const int DonateUserSubRankingUIIndex = 2;

        /// <summary>
        /// Indices shared by groupTabContainer.selectedIndex and groupPageNavigation's page index,
        /// so both group handlers map 0 to score and 1 to wins.
        /// </summary>
        public const int ScoreGroupSubRankingUIIndex = 0;
        public const int WinGroupSubRankingUIIndex = 1;

        /// <summary>
        /// Start sets onClick on each scroll controller to open a row and action to request the
        /// next page, so both must be assigned before Start runs.
        /// </summary>
        public UserRankingListScrollController UserScrollController;
        public GroupRankingListScrollController GroupScrollController;
        /// <summary>
        /// Each dropdown's option index is cast straight to SubRankViewMode in Start. The order of
        /// the options must therefore match the order of the enum values.
        /// </summary>
        public TMP_Dropdown Dropdown;
        public TMP_Dropdown GroupDropdown;
        public PageNavigation pageNavigation;
        public PageNavigation pageNavigationParent;
        public TabContainer groupTabContainer;
        public TabContainer tabContainer;
        public TabContainer tabContainerParent;
        public PageNavigation groupPageNavigation;
        public Button cancelButton;
        /// <summary>
        /// Remembers the last sub mode per side, so a criterion tab change or parent tab switch
        /// reloads with the same top or nearby choice. Paging runs only while it is TopUsers.
        /// </summary>
        public SubRankViewMode UserSubRankViewMode;
        public SubRankViewMode GroupSubRankViewMode;
        /// <summary>
        /// Three flags for pages Second, Third and Fourth, set when that page is requested. The
        /// user and group lists share this one list, and a successful First page of any top fetcher
        /// clears all three.
        /// </summary>
        private List<bool> _pages = new List<bool> { false, false, false };
        /// <summary>
        /// Panel that GetGroupDetails opens with the fetched details when a group row is clicked.
        /// </summary>
        public GroupProfileUI groupProfileUI;

        #region Methods

        /// <summary>
        /// Routes group row clicks to OpenGroupRankModel, replacing any handler already in onClick.
        /// </summary>
        private void InitializeGroupRankingList()
        {
            GroupScrollController.onClick = OpenGroupRankModel;
        }

        /// <summary>
        /// Routes user row clicks to OpenUserRankModel, replacing any handler already in onClick.
        /// </summary>
        private void InitializeUserRankingList()
        {
            UserScrollController.onClick = OpenUserRankModel;
        }


        /// <summary>
        /// Opens the shared MessageBox with a fixed Persian title and text, the value 9 and the
        /// Information type, then plays the click sound. No state of this dialog is changed.
        /// </summary>
        public void CommingSoon()
        {
            DialogBoxManager.Get<MessageBox>().Open(
                "پیغام",
                "به زودی",
                9,
                MessageType.Information);
            AudioPlayer.instance.Play("AudioClick");
        }


        /// <summary>
        /// Picks the donation fetcher for the given sub mode. Only the top list takes a page; the
        /// nearby list always loads whole. Any other SubRankViewMode value does nothing, so no
        /// request is made and the list stays hidden.
        /// </summary>
        public void DonateRanking(SubRankViewMode subRankViewMode, PageIndex page = PageIndex.First)
        {
            switch (subRankViewMode)
            {
                case SubRankViewMode.TopUsers:
                    GetTopUsersByDonate(page);
                    break;
                case SubRankViewMode.NearbyUsers:
                    GetNearUsersByDonate();
                    break;
            }
        }

        /// <summary>
        /// Runs the base escape handling first, then closes this dialog, so the escape key closes
        /// the rankings just as the cancel button does.
        /// </summary>
        public override void Escape()
        {
            base.Escape();
            Close();
        }

        /// <summary>
        /// Zenject calls this [Inject] method with the bound services. It only stores them; nothing
        /// is fetched here.
        /// </summary>
        [Inject]
        public void InjectServices(IAccountService accountService, IUsersService userService,
            IStartupService startupService, IGroupService groupService, IApplicationService applicationService,
            ServiceRunner serviceRunner, DiContainer diContainer)
        {
            _accountService = accountService;
            _applicationService = applicationService;
            _serviceRunner = serviceRunner;
            _userService = userService;
            _groupService = groupService;
            _diContainer = diContainer;
            _startupService = startupService;
        }

        /// <summary>
        /// Picks the level fetcher for the given sub mode. As in the other switch methods, only
        /// TopUsers passes the page on, and unknown modes are ignored.
        /// </summary>
        public void LevelRanking(SubRankViewMode subRankviewMode, PageIndex page = PageIndex.First)
        {
            switch (subRankviewMode)
            {
                case SubRankViewMode.TopUsers:
                    GetTopUsersByLevel(page);
                    break;
                case SubRankViewMode.NearbyUsers:
                    GetNearUsersByLevel();
                    break;
            }
        }

        /// <summary>
        /// Hides the base Open with new, so callers get this type back for chaining. The as cast
        /// yields null if the base returns some other dialog.
        /// </summary>
        public new RankingDialogBox Open()
        {
            return base.Open() as RankingDialogBox;
        }
        /// <summary>
        /// Sets the group criterion to score, then reloads page one in the group sub mode already
        /// chosen. The order matters: ChooseGroupSubRanking reads _groupRankViewMode.
        /// </summary>
        public void OpenGroupScoreRanking()
        {
            RankingItemView.GetsPage.ForEach(x => x = false);
            _groupRankViewMode = GroupRankViewMode.Score;
            ChooseGroupSubRanking(GroupSubRankViewMode);
        }

        /// <summary>
        /// Same as the score version, but with wins, so later paging in GetNextGroupPage also goes
        /// to the win fetcher.
        /// </summary>
        public void OpenGroupWinRanking()
        {
            RankingItemView.GetsPage.ForEach(x => x = false);
            _groupRankViewMode = GroupRankViewMode.Win;
            ChooseGroupSubRanking(GroupSubRankViewMode);
        }

        /// <summary>
        /// Sets the user criterion to score before ChooseUserSubRanking reads it, then reloads page
        /// one in the current user sub mode.
        /// </summary>
        public void OpenScoreRanking()
        {
            RankingItemView.GetsPage.ForEach(x => x = false);
            _userRankViewMode = UserRankViewMode.Score;
            ChooseUserSubRanking(UserSubRankViewMode);
        }

        /// <summary>
        /// Sets the user criterion to level and reloads page one. GetNextUserPage then requests
        /// later level pages.
        /// </summary>
        public void OpenLevelRanking()
        {
            RankingItemView.GetsPage.ForEach(x => x = false);
            _userRankViewMode = UserRankViewMode.Level;
            ChooseUserSubRanking(UserSubRankViewMode);
        }

        /// <summary>
        /// Sets the user criterion to donation and reloads page one in the current user sub mode.
        /// </summary>
        public void OpenDonateRanking()
        {
            RankingItemView.GetsPage.ForEach(x => x = false);
            _userRankViewMode = UserRankViewMode.Donate;
            ChooseUserSubRanking(UserSubRankViewMode);
        }

        /// <summary>
        /// Picks the group score fetcher. The NearbyUsers value of the shared enum selects the
        /// nearby groups, since the enum is reused for both sides.
        /// </summary>
        public void ScoreGroupRanking(SubRankViewMode subRankViewMode, PageIndex page = PageIndex.First)
        {
            switch (subRankViewMode)
            {
                case SubRankViewMode.TopUsers:
                    GetTopGroupsByScore(page);
                    break;
                case SubRankViewMode.NearbyUsers:
                    GetNearGroupsByScore();
                    break;
            }
        }

        /// <summary>
        /// Picks the user score fetcher: top list with the given page, or the unpaged nearby list.
        /// </summary>
        public void ScoreRanking(SubRankViewMode subRankViewMode, PageIndex page = PageIndex.First)
        {
            switch (subRankViewMode)
            {
                case SubRankViewMode.TopUsers:
                    GetTopUsersByScore(page);
                    break;
                case SubRankViewMode.NearbyUsers:
                    GetNearUsersByScore();
                    break;
            }
        }

        /// <summary>
        /// Picks the group win fetcher: top list with the given page, or the unpaged nearby list.
        /// </summary>
        public void WinGroupRanking(SubRankViewMode subRankViewMode, PageIndex page = PageIndex.First)
        {
            switch (subRankViewMode)
            {
                case SubRankViewMode.TopUsers:
                    GetTopGroupsByWin(page);
                    break;
                case SubRankViewMode.NearbyUsers:
                    GetNearGroupsByWin();
                    break;
            }
        }


        #endregion private methods
        #region Gets


        /// <summary>
        /// Base Awake runs first, then the cancel button, if assigned, gets a listener that closes
        /// the dialog.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            cancelButton?.onClick.AddListener(() =>
            {
                Close();
            });
        }



        #endregion Awake
        #region Start

        /// <summary>
        /// Handlers are attached before any Initialize call, so any select event those calls raise
        /// already reaches them. Child tab containers are initialized before the parent one.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            // The dropdown value is cast to SubRankViewMode. For example, option 0 becomes the
            // enum's first value, and ChooseUserSubRanking then reloads page one in that mode.
            Dropdown.onValueChanged.AddListener((index) =>
            {
                ChooseUserSubRanking((SubRankViewMode)index);
            });

            GroupDropdown.onValueChanged.AddListener((index) =>
            {
                ChooseGroupSubRanking((SubRankViewMode)index);
            });

            // The parent tab strip drives the parent page navigation: TabContainer_OnSelectParent
            // navigates, and PageNavigation_OnPageShowingParent then loads the side that appears.
            pageNavigationParent.onPageShowing += PageNavigation_OnPageShowingParent;
            tabContainerParent.onSelect += TabContainer_OnSelectParent;

            // Criterion changes on the user side come through UserTabContainer_OnSelect; its page
            // handler is empty. On the group side both the tab and the page handlers reload.
            pageNavigation.onPageShowing += UserPageNavigation_OnPageShowing;
            tabContainer.onSelect += UserTabContainer_OnSelect;
            groupPageNavigation.onPageShowing += GroupPageNavigation_OnPageShowing;
            groupTabContainer.onSelect += GroupTabContainer_OnSelect;

            // The user and group tab containers are initialized before the parent container.
            tabContainer.Initialize();
            groupTabContainer.Initialize();

            // Initializing the parent last means a parent select event arrives after both child
            // containers are ready.
            tabContainerParent.Initialize();

            InitializeUserRankingList();
            InitializeGroupRankingList();
            // The scroll controllers call these with a data index, which drives the paging below.
            UserScrollController.action = GetNextUserPage;
            GroupScrollController.action = GetNextGroupPage;

        }

        /// <summary>
        /// Requests later pages of the top user list as the scroller reports data indices. Index 50
        /// asks for the Second page, 100 for the Third and 150 for the Fourth; every other index,
        /// and the nearby list, is ignored. For example, with the score criterion, reaching index
        /// 50 once sets _pages[0] and calls ScoreRanking(TopUsers, Second), which reaches
        /// GetTopUsersByScore and appends rows. A second report of index 50 returns at once. No
        /// page past the Fourth is ever requested.
        /// </summary>
        private void GetNextUserPage(int dataIndex)
        {
            if (UserSubRankViewMode == SubRankViewMode.TopUsers)
            {
                switch (dataIndex)
                {
                    case 50:
                        // The flag is checked and set before the request is sent, so repeated
                        // reports of the same index while it is in flight send nothing more. The
                        // flag stays set even if that request fails; the retry prompt repeats the
                        // request itself.
                        if (_pages[0])
                        {
                            return;
                        }
                        _pages[0] = true;
                        switch (_userRankViewMode)
                        {
                            case UserRankViewMode.Score:
                                ScoreRanking(SubRankViewMode.TopUsers, PageIndex.Second);

                                break;
                            case UserRankViewMode.Level:
                                LevelRanking(SubRankViewMode.TopUsers, PageIndex.Second);
                                break;
                            case UserRankViewMode.Donate:
                                DonateRanking(SubRankViewMode.TopUsers, PageIndex.Second);
                                break;
                        }
                        break;
                    // Third page. It is only reachable by data index, so it can be requested even
                    // before the Second page has arrived.
                    case 100:
                        if (_pages[1])
                        {
                            return;
                        }
                        _pages[1] = true;
                        switch (_userRankViewMode)
                        {
                            case UserRankViewMode.Score:
                                ScoreRanking(SubRankViewMode.TopUsers, PageIndex.Third);

                                break;
                            case UserRankViewMode.Level:
                                LevelRanking(SubRankViewMode.TopUsers, PageIndex.Third);
                                break;
                            case UserRankViewMode.Donate:
                                DonateRanking(SubRankViewMode.TopUsers, PageIndex.Third);
                                break;
                        }
                        break;
                    // Fourth and last page that this method requests.
                    case 150:
                        if (_pages[2])
                        {
                            return;
                        }
                        _pages[2] = true;
                        switch (_userRankViewMode)
                        {
                            case UserRankViewMode.Score:
                                ScoreRanking(SubRankViewMode.TopUsers, PageIndex.Fourth);
                                break;
                            case UserRankViewMode.Level:
                                LevelRanking(SubRankViewMode.TopUsers, PageIndex.Fourth);
                                break;
                            case UserRankViewMode.Donate:
                                DonateRanking(SubRankViewMode.TopUsers, PageIndex.Fourth);
                                break;
                        }
                        break;
                }
            }



        }

        /// <summary>
        /// Group version of GetNextUserPage, with the same 50, 100 and 150 thresholds. It uses the
        /// same _pages flags, so a page flag set by the user list also blocks that page here until
        /// some First page arrives and clears the flags.
        /// </summary>
        private void GetNextGroupPage(int dataIndex)
        {
            if (GroupSubRankViewMode == SubRankViewMode.TopUsers)
            {
                switch (dataIndex)
                {
                    // Data index 50 asks for the Second page of the current group criterion, once
                    // per reset of _pages[0].
                    case 50:
                        if (_pages[0])
                        {
                            return;
                        }
                        _pages[0] = true;
                        switch (_groupRankViewMode)
                        {
                            case GroupRankViewMode.Score:
                                ScoreGroupRanking(SubRankViewMode.TopUsers, PageIndex.Second);
                                break;
                            case GroupRankViewMode.Win:
                                WinGroupRanking(SubRankViewMode.TopUsers, PageIndex.Second);
                                break;
                        }
                        break;
                    case 100:
                        if (_pages[1])
                        {
                            return;
                        }
                        _pages[1] = true;
                        switch (_groupRankViewMode)
                        {
                            case GroupRankViewMode.Score:
                                ScoreGroupRanking(SubRankViewMode.TopUsers, PageIndex.Third);
                                break;
                            case GroupRankViewMode.Win:
                                WinGroupRanking(SubRankViewMode.TopUsers, PageIndex.Third);
                                break;
                        }
                        break;
                    case 150:
                        if (_pages[2])
                        {
                            return;
                        }
                        _pages[2] = true;
                        switch (_groupRankViewMode)
                        {
                            case GroupRankViewMode.Score:
                                ScoreGroupRanking(SubRankViewMode.TopUsers, PageIndex.Fourth);

                                break;
                            case GroupRankViewMode.Win:
                                WinGroupRanking(SubRankViewMode.TopUsers, PageIndex.Fourth);
                                break;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Stores the sub mode and hides the group list before fetching. Success handlers that load
        /// page one or a nearby list show it again. If the fetch ends in 404, or goes to the retry
        /// prompt, the list stays hidden.
        /// </summary>
        private void ChooseGroupSubRanking(SubRankViewMode subRankViewMode)
        {
            GroupSubRankViewMode = subRankViewMode;
            GroupScrollController.gameObject.SetActive(false);
            // The page is always First here, so a successful top fetch clears _pages and paging
            // starts over.
            switch (_groupRankViewMode)
            {
                case GroupRankViewMode.Score:
                    ScoreGroupRanking(subRankViewMode, PageIndex.First);
                    break;
                case GroupRankViewMode.Win:
                    WinGroupRanking(subRankViewMode, PageIndex.First);
                    break;
            }
        }

        /// <summary>
        /// User version: stores the sub mode, hides the user list, and reloads page one for the
        /// current user criterion. The list becomes visible again only when a fetch succeeds.
        /// </summary>
        private void ChooseUserSubRanking(SubRankViewMode subRankViewMode)
        {
            UserSubRankViewMode = subRankViewMode;
            UserScrollController.gameObject.SetActive(false);
            switch (_userRankViewMode)
            {
                case UserRankViewMode.Score:
                    ScoreRanking(subRankViewMode, PageIndex.First);
                    break;
                case UserRankViewMode.Level:
                    LevelRanking(subRankViewMode, PageIndex.First);
                    break;
                case UserRankViewMode.Donate:
                    DonateRanking(subRankViewMode, PageIndex.First);
                    break;
            }
        }

        /// <summary>
        /// Maps the group page navigation's page index to a criterion using the group constants.
        /// Other indices are ignored.
        /// </summary>
        private void GroupPageNavigation_OnPageShowing(int activePageIndex)
        {
            switch (activePageIndex)
            {
                case ScoreGroupSubRankingUIIndex:
                    OpenGroupScoreRanking();
                    break;
                case WinGroupSubRankingUIIndex:
                    OpenGroupWinRanking();
                    break;
            }
        }

        /// <summary>
        /// The initial selection is skipped, so only later tab changes reload the group list.
        /// </summary>
        private void GroupTabContainer_OnSelect(bool initial, bool transitionSkipped)
        {
            if (initial)
                return;

            switch (groupTabContainer.selectedIndex)
            {
                case ScoreGroupSubRankingUIIndex:
                    OpenGroupScoreRanking();
                    break;
                case WinGroupSubRankingUIIndex:
                    OpenGroupWinRanking();
                    break;
            }
        }

        /// <summary>
        /// Reloads whichever side the parent navigation shows, using that side's stored criterion
        /// and sub mode. Every switch between the parent tabs fetches again.
        /// </summary>
        private void PageNavigation_OnPageShowingParent(int activePageIndex)
        {
            switch (activePageIndex)
            {
                case UserIndex:
                    ChooseUserSubRanking(UserSubRankViewMode);
                    break;
                case GroupIndex:
                    ChooseGroupSubRanking(GroupSubRankViewMode);
                    break;
            }

        }

        /// <summary>
        /// Forwards the selected parent tab index to the page navigation. Unlike the child handlers
        /// it does not check initial, so the initial selection also navigates.
        /// </summary>
        private void TabContainer_OnSelectParent(bool initial, bool transitionSkipped)
        {
            pageNavigationParent.NavigateToPage(tabContainerParent.selectedIndex);
        }

        /// <summary>
        /// Subscribed in Start but does nothing; user criterion changes come through
        /// UserTabContainer_OnSelect.
        /// </summary>
        private void UserPageNavigation_OnPageShowing(int activePageIndex)
        {
        }

        /// <summary>
        /// Ignores the initial selection, then maps the user tab index to a criterion via the user
        /// constants and reloads page one.
        /// </summary>
        private void UserTabContainer_OnSelect(bool initial, bool transitionSkipped)
        {
            if (initial)
                return;

            switch (tabContainer.selectedIndex)
            {
                case LevelUserSubRankingUIIndex:
                    OpenLevelRanking();
                    break;
                case ScoreUserSubRankingUIIndex:
                    OpenScoreRanking();
                    break;
                case DonateUserSubRankingUIIndex:
                    OpenDonateRanking();
                    break;
            }
        }
        /// <summary>
        /// Gets the dialog registered under the name UserDialogBox and injects its game object
        /// through the container, so its [Inject] members are filled. It then lowers its canvas
        /// sortingOrder by one from its current value before returning it.
        /// </summary>
        private UserDialogBox CreateUserDialogBox()
        {
            var userDialogBox = DialogBoxManager.Get<UserDialogBox>("UserDialogBox");
            _diContainer.InjectGameObject(userDialogBox.gameObject);
            userDialogBox.GetComponent<Canvas>().sortingOrder--;
            return userDialogBox;
        }


        /// <summary>
        /// Only the response callback stores the result, in a captured local; all handling happens
        /// in onFinish, which reads that local. Every branch returns true. A handled response stops
        /// here. On success the group profile panel opens over HomePageUI.current. NotFound gets an
        /// information prompt with no retry. Any other failure gets a retry or cancel prompt whose
        /// retry calls this method again with the same group.
        /// </summary>
        private void GetGroupDetails(GroupModel group)
        {
            ServiceResponse<GroupDetailsServiceOutput> serviceResponse = null;
            _serviceRunner.Run(
                _groupService.GetDetails(group.Id, response =>
                {
                    serviceResponse = response;
                })).onFinish = () =>
                {
                    if (serviceResponse.isHandled)
                        return true;

                    if (serviceResponse.isSucceeded)
                    {

                        groupProfileUI.Open(HomePageUI.current, serviceResponse.output);
                        return true;
                    }

                    if (serviceResponse.resultCode == ApiResultCode.NotFound)
                    {

                        _serviceRunner.Prompt("چنین گروهی وجود نداره", RetryMode.NoRetry, MessageType.Information);
                        return true;
                    }

                    _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrCancel).onRetry += () =>
                    {
                        GetGroupDetails(group);
                    };
                    return true;
                };
        }

        /// <summary>
        /// The player's own row is ignored. For any other user a user dialog is created and opened
        /// with the row's id, display name, avatar parts, level and score, plus the fixed value 15
        /// and a Persian title, and the click sound plays.
        /// </summary>
        public void OpenUserRankModel(RankModel rankModel)
        {
            if (rankModel.UserId == _accountService.userId)
            {
                return;
            }
            var userDialogBox = CreateUserDialogBox();
            userDialogBox.Open("کاربر", rankModel.UserId, rankModel.DisplayName, rankModel.AvatarPartIds, rankModel.Level, rankModel.Score, 15);
            AudioPlayer.instance.Play("AudioClick");
        }

        /// <summary>
        /// The player's group id is nullable. With no group the check fails and every row opens.
        /// With a group, its own row returns early with no sound; other rows fetch details and play
        /// the click sound at once, before the response arrives.
        /// </summary>
        public void OpenGroupRankModel(GroupModel groupModel)
        {
            if (_startupService.gameData.groupId != null
                && groupModel.Id == _startupService.gameData.groupId)
            {
                return;
            }
            GetGroupDetails(groupModel);
            AudioPlayer.instance.Play("AudioClick");
        }
        /// <summary>
        /// The nearby list has no paging and always replaces the list data. After SetData it scans
        /// the output for the player's group and jumps straight to that row, with zero offsets so
        /// the row lines up with the scroller's start.
        /// </summary>
        public void GetNearGroupsByScore()
        {

            ServiceResponse<GroupsByScoreServiceOutput[]> serviceResponse = null;

            _serviceRunner.Run(
                  _groupService.GetNearbyGroupsByScore(response =>
                  {
                      serviceResponse = response;
                  })).onFinish = () =>
                  {
                      if (serviceResponse.isHandled)
                          return true;

                      if (serviceResponse.isSucceeded)
                      {
                          // Select is lazy; the ToList in SetData runs it once, and IsMyGroup
                          // marks the player's group row at that point.
                          IEnumerable<GroupModel> groups = serviceResponse.output.Select(s => new GroupModel
                          {
                              Badge = s.badge,
                              MemberCount = s.memberCount,
                              Rank = s.rank,
                              Title = s.title,
                              TotalScore = s.totalScore,
                              Wins = s.wins,
                              Id = s.id,
                              IsMyGroup = IsMyGroup(s.id)
                          });

                          GroupScrollController.gameObject.SetActive(true);
                          GroupScrollController.SetData(groups.ToList());

                          // The index counts rows in output order, the same order SetData
                          // received. For example, with ids 7, 12 and 30 and group id 12, count
                          // reaches 1 and the jump goes to data index 1. With no group id the
                          // comparison never matches, so there is no jump.
                          var count = 0;
                          foreach (var user in serviceResponse.output)
                          {
                              if (user.id == _startupService.gameData.groupId)
                              {
                                  GroupScrollController.scroller.JumpToDataIndex(count, 0, 0, true, EnhancedScroller.TweenType.immediate, 0, null, EnhancedScroller.LoopJumpDirectionEnum.Closest);
                                  break;
                              }
                              count++;
                          }

                          return true;
                      }
                      else if (serviceResponse.httpStatusCode == 404)
                      {
                          return true;
                      }

                      // Any other failure prompts retry or quit. Retry fetches again only when the
                      // internet was unreachable; for every other failure it restarts the
                      // application. Quit closes it.
                      var retryResult = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                      retryResult.onRetry = () =>
                      {
                          if (serviceResponse.isInternetNotReachable)
                          {
                              GetNearGroupsByScore();
                              return;
                          }
                          _applicationService.Restart();
                      };
                      retryResult.onQuit = () =>
                      {
                          _applicationService.Quit();
                      };
                      return true;
                  };

        }

        /// <summary>
        /// Same flow as GetNearGroupsByScore, but with the nearby win list; the output is still
        /// typed as GroupsByScoreServiceOutput. The player's group is marked and the list jumps to
        /// it.
        /// </summary>
        public void GetNearGroupsByWin()
        {
            ServiceResponse<GroupsByScoreServiceOutput[]> serviceResponse = null;

            _serviceRunner.Run(
                  _groupService.GetNearbyGroupsByWin(response =>
                  {
                      serviceResponse = response;
                  })).onFinish = () =>
                  {
                      if (serviceResponse.isHandled)
                          return true;

                      if (serviceResponse.isSucceeded)
                      {
                          IEnumerable<GroupModel> groups = serviceResponse.output.Select(s => new GroupModel
                          {
                              Badge = s.badge,
                              MemberCount = s.memberCount,
                              Rank = s.rank,
                              Title = s.title,
                              TotalScore = s.totalScore,
                              Wins = s.wins,
                              Id = s.id,
                              IsMyGroup = IsMyGroup(s.id)
                          });

                          GroupScrollController.gameObject.SetActive(true);
                          GroupScrollController.SetData(groups.ToList());

                          var count = 0;
                          foreach (var user in serviceResponse.output)
                          {
                              if (user.id == _startupService.gameData.groupId)
                              {
                                  // Jumps to the player's group, placing it at the scroller's
                                  // start with no animation.
                                  GroupScrollController.scroller.JumpToDataIndex(count, 0, 0, true, EnhancedScroller.TweenType.immediate, 0, null, EnhancedScroller.LoopJumpDirectionEnum.Closest);
                                  break;
                              }
                              count++;
                          }

                          return true;
                      }
                      else if (serviceResponse.httpStatusCode == 404)
                      {
                          return true;
                      }

                      var retryResult = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                      retryResult.onRetry = () =>
                      {
                          if (serviceResponse.isInternetNotReachable)
                          {
                              GetNearGroupsByWin();
                              return;
                          }
                          _applicationService.Restart();
                      };
                      retryResult.onQuit = () =>
                      {
                          _applicationService.Quit();
                      };
                      return true;
                  };
        }
        /// <summary>
        /// Nearby donation list for users: the rows replace the list data, and the scroller jumps
        /// to the row whose userId matches the logged-in account.
        /// </summary>
        public void GetNearUsersByDonate()
        {
            ServiceResponse<UsersByDonateServiceOutput[]> serviceResponse = null;

            _serviceRunner.Run(
                  _userService.GetNearbyUsersByDonate(response =>
                  {
                      serviceResponse = response;
                  })).onFinish = () =>
                  {
                      if (serviceResponse.isHandled)
                          return true;

                      if (serviceResponse.isSucceeded)
                      {
                          // Each output entry becomes one RankModel; IsMyUser flags the logged-in
                          // user's row when ToList runs.
                          IEnumerable<RankModel> users = serviceResponse.output.Select(s => new RankModel
                          {
                              UserId = s.userId,
                              AvatarPartIds = s.avatarPartIds,
                              DisplayName = s.displayName,
                              Level = s.level,
                              Score = s.score,
                              Rank = s.rank,
                              Donate = s.donate,
                              IsMyUser = IsMyUser(s.userId)
                          });

                          UserScrollController.gameObject.SetActive(true);
                          UserScrollController.SetData(users.ToList());

                          // For example, with user ids 4, 9 and 2 and account id 2, the jump goes
                          // to data index 2. If the account is not in the output, the list stays
                          // at its start.
                          var count = 0;
                          foreach (var user in serviceResponse.output)
                          {
                              if (user.userId == _accountService.userId)
                              {
                                  UserScrollController.scroller.JumpToDataIndex(count, 0, 0, true, EnhancedScroller.TweenType.immediate, 0, null, EnhancedScroller.LoopJumpDirectionEnum.Closest);
                                  break;
                              }
                              count++;
                          }

                          return true;
                      }
                      else if (serviceResponse.httpStatusCode == 404)
                      {
                          return true;
                      }

                      // Failures other than 404 go to a retry or quit prompt. Retry repeats this
                      // fetch only when the internet was unreachable; otherwise it restarts the
                      // application.
                      var retryResult = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                      retryResult.onRetry = () =>
                      {
                          if (serviceResponse.isInternetNotReachable)
                          {
                              GetNearUsersByDonate();
                              return;
                          }
                          _applicationService.Restart();
                      };
                      retryResult.onQuit = () =>
                      {
                          _applicationService.Quit();
                      };
                      return true;
                  };

        }

        /// <summary>
        /// Nearby level list for users, with the same replace, mark and jump steps as the donation
        /// version.
        /// </summary>
        public void GetNearUsersByLevel()
        {

            ServiceResponse<UsersByLevelServiceOutput[]> serviceResponse = null;

            _serviceRunner.Run(
                 _userService.GetNearbyUsersByLevel(response =>
                 {
                     serviceResponse = response;
                 })).onFinish = () =>
                 {
                     if (serviceResponse.isHandled)
                         return true;

                     if (serviceResponse.isSucceeded)
                     {
                         IEnumerable<RankModel> users = serviceResponse.output.Select(s => new RankModel
                         {
                             UserId = s.userId,
                             AvatarPartIds = s.avatarPartIds,
                             DisplayName = s.displayName,
                             Level = s.level,
                             Score = s.score,
                             Rank = s.rank,
                             Donate = s.donate,
                             IsMyUser = IsMyUser(s.userId)
                         });

                         UserScrollController.gameObject.SetActive(true);
                         UserScrollController.SetData(users.ToList());

                         var count = 0;
                         foreach (var user in serviceResponse.output)
                         {
                             // The account id from IAccountService decides which row to jump to,
                             // the same id IsMyUser compares against.
                             if (user.userId == _accountService.userId)
                             {
                                 UserScrollController.scroller.JumpToDataIndex(count, 0, 0, true, EnhancedScroller.TweenType.immediate, 0, null, EnhancedScroller.LoopJumpDirectionEnum.Closest);
                                 break;
                             }
                             count++;
                         }

                         return true;
                     }
                     else if (serviceResponse.httpStatusCode == 404)
                     {
                         return true;
                     }

                     var retryResult = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                     retryResult.onRetry = () =>
                     {
                         if (serviceResponse.isInternetNotReachable)
                         {
                             GetNearUsersByLevel();
                             return;
                         }
                         _applicationService.Restart();
                     };
                     retryResult.onQuit = () =>
                     {
                         _applicationService.Quit();
                     };
                     return true;
                 };
        }

        /// <summary>
        /// Nearby score list for users; same flow, with the score service.
        /// </summary>
        public void GetNearUsersByScore()
        {

            ServiceResponse<UsersByScoreServiceOutput[]> serviceResponse = null;

            _serviceRunner.Run(
                  _userService.GetNearbyUsersByScore(response =>
                  {
                      serviceResponse = response;
                  })).onFinish = () =>
                  {
                      if (serviceResponse.isHandled)
                          return true;

                      if (serviceResponse.isSucceeded)
                      {
                          IEnumerable<RankModel> users = serviceResponse.output.Select(s => new RankModel
                          {
                              UserId = s.userId,
                              AvatarPartIds = s.avatarPartIds,
                              DisplayName = s.displayName,
                              Level = s.level,
                              Score = s.score,
                              Rank = s.rank,
                              Donate = s.donate,
                              IsMyUser = IsMyUser(s.userId)
                          });

                          UserScrollController.gameObject.SetActive(true);
                          UserScrollController.SetData(users.ToList());

                          var count = 0;
                          foreach (var user in serviceResponse.output)
                          {
                              if (user.userId == _accountService.userId)
                              {
                                  UserScrollController.scroller.JumpToDataIndex(count, 0, 0, true, EnhancedScroller.TweenType.immediate, 0, null, EnhancedScroller.LoopJumpDirectionEnum.Closest);
                                  break;
                              }
                              count++;
                          }

                          return true;
                      }
                      else if (serviceResponse.httpStatusCode == 404)
                      {
                          return true;
                      }

                      // The retry handler captures serviceResponse, so isInternetNotReachable is
                      // read from the response that failed.
                      var retryResult = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                      retryResult.onRetry = () =>
                      {
                          if (serviceResponse.isInternetNotReachable)
                          {
                              GetNearUsersByScore();
                              return;
                          }
                          _applicationService.Restart();
                      };
                      retryResult.onQuit = () =>
                      {
                          _applicationService.Quit();
                      };
                      return true;
                  };
        }

        /// <summary>
        /// One page of the top groups by score. A First page clears all three _pages flags, shows
        /// the list and replaces its data. Any later page is appended with AddData, keeping earlier
        /// rows. There is no jump to the player's group here.
        /// </summary>
        public void GetTopGroupsByScore(PageIndex page)
        {
            ServiceResponse<GroupsByScoreServiceOutput[]> serviceResponse = null;

            _serviceRunner.Run(
                _groupService.GetTopGroupsByScore(page, response =>
                {
                    serviceResponse = response;
                })).onFinish = () =>
                {
                    if (serviceResponse.isHandled)
                        return true;

                    if (serviceResponse.isSucceeded)
                    {
                        IEnumerable<GroupModel> groups = serviceResponse.output.Select(s => new GroupModel
                        {
                            Badge = s.badge,
                            MemberCount = s.memberCount,
                            Rank = s.rank,
                            Title = s.title,
                            TotalScore = s.totalScore,
                            Wins = s.wins,
                            Id = s.id
                        });
                        // Clearing the flags here, only on success, is what lets GetNextGroupPage
                        // and GetNextUserPage ask for pages Second to Fourth again after a reload.
                        if (page == PageIndex.First)
                        {
                            for (int i = 0; i < _pages.Count; i++)
                            {
                                _pages[i] = false;
                            }
                            GroupScrollController.gameObject.SetActive(true);
                            GroupScrollController.SetData(groups.ToList());
                        }
                        else
                        {
                            // Later pages do not call SetActive, since the list was already shown
                            // when page one arrived.
                            GroupScrollController.AddData(groups.ToList());
                        }


                        return true;
                    }
                    else if (serviceResponse.httpStatusCode == 404)
                    {
                        return true;
                    }

                    // Retry re-requests the same page, so a failed Fourth page is fetched again as
                    // the Fourth page.
                    var retryResult = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                    retryResult.onRetry = () =>
                    {
                        if (serviceResponse.isInternetNotReachable)
                        {
                            GetTopGroupsByScore(page);
                            return;
                        }
                        _applicationService.Restart();
                    };
                    retryResult.onQuit = () =>
                    {
                        _applicationService.Quit();
                    };
                    return true;
                };
        }

        /// <summary>
        /// One page of the top groups by wins, with the same First-page reset and later-page append
        /// as the score version.
        /// </summary>
        public void GetTopGroupsByWin(PageIndex page)
        {
            ServiceResponse<GroupsByScoreServiceOutput[]> serviceResponse = null;

            _serviceRunner.Run(
                 _groupService.GetTopGroupsByWin(page, response =>
                 {
                     serviceResponse = response;
                 })).onFinish = () =>
                 {
                     if (serviceResponse.isHandled)
                         return true;

                     if (serviceResponse.isSucceeded)
                     {
                         IEnumerable<GroupModel> groups = serviceResponse.output.Select(s => new GroupModel
                         {
                             Badge = s.badge,
                             MemberCount = s.memberCount,
                             Rank = s.rank,
                             Title = s.title,
                             TotalScore = s.totalScore,
                             Wins = s.wins,
                             Id = s.id
                         });

                         // A First page clears the shared page flags before the list is replaced,
                         // so paging starts again from the Second page.
                         if (page == PageIndex.First)
                         {
                             for (int i = 0; i < _pages.Count; i++)
                             {
                                 _pages[i] = false;
                             }
                             GroupScrollController.gameObject.SetActive(true);
                             GroupScrollController.SetData(groups.ToList());
                         }
                         else
                         {
                             GroupScrollController.AddData(groups.ToList());
                         }



                         return true;
                     }
                     else if (serviceResponse.httpStatusCode == 404)
                     {
                         return true;
                     }

                     // The retry or quit prompt works as in the other fetchers, with this page
                     // passed again on retry.
                     var retryResult = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                     retryResult.onRetry = () =>
                     {
                         if (serviceResponse.isInternetNotReachable)
                         {
                             GetTopGroupsByWin(page);
                             return;
                         }
                         _applicationService.Restart();
                     };
                     retryResult.onQuit = () =>
                     {
                         _applicationService.Quit();
                     };
                     return true;
                 };



        }

        /// <summary>
        /// One page of the top users by donation. A First page resets the shared flags and replaces
        /// the rows; any later page is appended. IsMyUser marks the logged-in user's row when it
        /// appears.
        /// </summary>
        public void GetTopUsersByDonate(PageIndex page)
        {
            ServiceResponse<UsersByDonateServiceOutput[]> serviceResponse = null;

            _serviceRunner.Run(
                 _userService.GetTopUsersByDonate(page, response =>
                 {
                     serviceResponse = response;
                 })).onFinish = () =>
                 {
                     if (serviceResponse.isHandled)
                         return true;

                     if (serviceResponse.isSucceeded)
                     {
                         IEnumerable<RankModel> users = serviceResponse.output.Select(s => new RankModel
                         {
                             UserId = s.userId,
                             AvatarPartIds = s.avatarPartIds,
                             DisplayName = s.displayName,
                             Level = s.level,
                             Score = s.score,
                             Rank = s.rank,
                             Donate = s.donate,
                             IsMyUser = IsMyUser(s.userId)
                         });

                         // For example, with the Second page, the page-one branch is skipped and
                         // the new rows are appended after those already loaded.
                         if (page == PageIndex.First)
                         {
                             for (int i = 0; i < _pages.Count; i++)
                             {
                                 _pages[i] = false;
                             }
                             UserScrollController.gameObject.SetActive(true);
                             UserScrollController.SetData(users.ToList());
                         }
                         else
                         {
                             UserScrollController.AddData(users.ToList());
                         }

                         return true;
                     }
                     else if (serviceResponse.httpStatusCode == 404)
                     {
                         return true;
                     }

                     var retryResult = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                     retryResult.onRetry = () =>
                     {
                         if (serviceResponse.isInternetNotReachable)
                         {
                             GetTopUsersByDonate(page);
                             return;
                         }
                         _applicationService.Restart();
                     };
                     retryResult.onQuit = () =>
                     {
                         _applicationService.Quit();
                     };
                     return true;
                 };
        }

        /// <summary>
        /// One page of the top users by level, with the same paging rules as the donation version.
        /// </summary>
        public void GetTopUsersByLevel(PageIndex page)
        {

            ServiceResponse<UsersByLevelServiceOutput[]> serviceResponse = null;

            _serviceRunner.Run(
                _userService.GetTopUsersByLevel(page, response =>
                {
                    serviceResponse = response;
                })).onFinish = () =>
                {
                    if (serviceResponse.isHandled)
                        return true;

                    if (serviceResponse.isSucceeded)
                    {
                        IEnumerable<RankModel> users = serviceResponse.output.Select(s => new RankModel
                        {
                            UserId = s.userId,
                            AvatarPartIds = s.avatarPartIds,
                            DisplayName = s.displayName,
                            Level = s.level,
                            Score = s.score,
                            Rank = s.rank,
                            Donate = s.donate,
                            IsMyUser = IsMyUser(s.userId)
                        });

                        // Only page one shows the list again after ChooseUserSubRanking hid it.
                        if (page == PageIndex.First)
                        {
                            for (int i = 0; i < _pages.Count; i++)
                            {
                                _pages[i] = false;
                            }
                            UserScrollController.gameObject.SetActive(true);
                            UserScrollController.SetData(users.ToList());
                        }
                        else
                        {
                            UserScrollController.AddData(users.ToList());
                        }

                        return true;
                    }
                    else if (serviceResponse.httpStatusCode == 404)
                    {
                        return true;
                    }

                    var retryResult = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                    retryResult.onRetry = () =>
                    {
                        if (serviceResponse.isInternetNotReachable)
                        {
                            GetTopUsersByLevel(page);
                            return;
                        }
                        _applicationService.Restart();
                    };
                    retryResult.onQuit = () =>
                    {
                        _applicationService.Quit();
                    };
                    return true;
                };
        }

        /// <summary>
        /// One page of the top users by score. Page one resets paging and replaces the rows; pages
        /// Second to Fourth, requested by GetNextUserPage, are appended.
        /// </summary>
        public void GetTopUsersByScore(PageIndex page)
        {
            ServiceResponse<UsersByScoreServiceOutput[]> serviceResponse = null;

            _serviceRunner.Run(
                _userService.GetTopUsersByScore(page, response =>
                {
                    serviceResponse = response;
                })).onFinish = () =>
                {
                    if (serviceResponse.isHandled)
                        return true;

                    if (serviceResponse.isSucceeded)
                    {
                        IEnumerable<RankModel> users = serviceResponse.output.Select(s => new RankModel
                        {
                            UserId = s.userId,
                            AvatarPartIds = s.avatarPartIds,
                            DisplayName = s.displayName,
                            Level = s.level,
                            Score = s.score,
                            Rank = s.rank,
                            Donate = s.donate,
                            IsMyUser = IsMyUser(s.userId)
                        });

                        if (page == PageIndex.First)
                        {
                            for (int i = 0; i < _pages.Count; i++)
                            {
                                _pages[i] = false;
                            }
                            UserScrollController.gameObject.SetActive(true);
                            UserScrollController.SetData(users.ToList());
                        }
                        else
                        {
                            UserScrollController.AddData(users.ToList());
                        }

                        return true;
                    }
                    else if (serviceResponse.httpStatusCode == 404)
                    {
                        return true;
                    }

                    // On a failure other than 404 the prompt offers retry or quit. Retry repeats
                    // this page only when the internet was unreachable and otherwise restarts the
                    // application.
                    var retryResult = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                    retryResult.onRetry = () =>
                    {
                        if (serviceResponse.isInternetNotReachable)
                        {
                            GetTopUsersByScore(page);
                            return;
                        }
                        _applicationService.Restart();
                    };
                    retryResult.onQuit = () =>
                    {
                        _applicationService.Quit();
                    };
                    return true;
                };
        }
        /// <summary>
        /// True when the id equals the logged-in account's userId; used to flag the player's own
        /// row when user rows are built.
        /// </summary>
        public bool IsMyUser(long userId)
        {
            return _accountService.userId == userId;
        }
        /// <summary>
        /// Without a group id the result is false for every row. Otherwise the nullable id is cast
        /// to long and compared with the given id.
        /// </summary>
        public bool IsMyGroup(long groupId)
        {
            if (_startupService.gameData.groupId == null)
                return false;

            return (long)_startupService.gameData.groupId == groupId;
        }
        #endregion 



    }
}
