/*
 * Drives the home screen: it keeps the header and bottom navigation in step with whichever page
 * sits on top of the active root page's stack, and it owns the game and group hub connections.
 * Start registers page open and close handlers, opens the page, chains the invite-code and daily
 * reward dialogs into the tutorial, and then awaits PrepareHubs; OnDestroy reverses this through
 * UnprepareHubs. After a hub connects again, GetGameDataOnHubConnection fetches game data again.
 * IsSkippingGameData can defer that fetch by marking it pending, and the fetch runs once skipping
 * is turned off. Update ticks energy and VIP expiry every frame and maps Escape to
 * OnBackButtonClick.
 */
using System.Collections;
using System.Threading.Tasks;
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using Sysavan.Domain.Enums;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Startup.GameData;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.WebSocket;
using Sysavan.Presentation.Audios;
using System;
using System.Linq;
using Zenject;
using UnityEngine;
using Sysavan.Core.Views.BottomNavigations;
using Sysavan.Core.Views.PageNavigations;
using Firebase;
using Firebase.Messaging;
using Microsoft.AspNetCore.SignalR.Client;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Presentation.HomePage.Dialogs.DailyRewardDialog;
using Sysavan.Presentation.HomePage.Groups;
using Sysavan.Presentation.HomePage.Groups.Games;
using Sysavan.Presentation.HomePage.Groups.Games.History;
using Sysavan.Presentation.HomePage.Groups.Games.Status;
using Sysavan.Presentation.HomePage.Headers;
using Sysavan.Presentation.HomePage.Home;
using Sysavan.Presentation.HomePage.Home.AvatarShop;
using Sysavan.Presentation.HomePage.Home.GameReward;
using Sysavan.Presentation.HomePage.Home.GameStatus;
using Sysavan.Presentation.HomePage.Home.GetReady;
using Sysavan.Presentation.HomePage.Home.Questions;
using Sysavan.Presentation.HomePage.Settings;
using Sysavan.Presentation.HomePage.Shops;
using Sysavan.Presentation.HomePage.Statistics;
using Sysavan.Presentation.HomePage.Tutorials;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Presentation.Ads;

namespace Sysavan.Presentation.HomePage {
    /// <summary>
    /// The static current is assigned in Start and cleared at the end of OnDestroy, so it is null
    /// before Start runs.
    /// </summary>
    public class HomePageUI : Page {
        // Static
        public static HomePageUI current { get; private set; }

        // Inspector Attributes
        public BottomNavigation bottomNavigation;
        public GroupContainerUI groupContainerUI;
        public Header header;
        public HomeUI homeUI;
        public PageNavigation pageNavigation;
        public SettingsUI settingsUI;
        public SysavanTapsellAds tapsellAds;

        // Non-Inspector Attributes
        private IAccountService _accountService;
        private IApplicationService _applicationService;
        private IDailyRewardsService _dailyRewardsService;
        private DiContainer _diContainer;
        private IEnergyService _energyService;
        private IGameHub _gameHub;
        private GameHubBinder _gameHubBinder;
        private IGroupHub _groupHub;
        private GroupHubBinder _groupHubBinder;
        private HubCloseHandler _hubCloseHandler;
        /// <summary>
        /// Backing field for IsSkippingGameData; every change is also copied into the startup
        /// helper service so both hold the same flag.
        /// </summary>
        private bool _isSkippingGameData;
        private IOneTimeRunService _oneTimeRunService;
        private ResponsePreprocessorService _responsePreprocessorService;
        private ServiceRunner _serviceRunner;
        private IStartupHelperService _startupHelperService;
        private IStartupService _startupService;

        // Properties
        public bool IsAnyPendingGameData { get; private set; }

        /// <summary>
        /// Assigning the same value does nothing. Assigning true only records the flag. Assigning
        /// false runs a deferred fetch when either this page or the helper service has recorded
        /// pending game data. Example: a reconnect while skipping sets IsAnyPendingGameData, and
        /// the later false assignment calls GetGameDataOnHubConnection once.
        /// </summary>
        public bool IsSkippingGameData {
            get {
                return _isSkippingGameData;
            }
            set {
                if (_isSkippingGameData == value) {
                    return;
                }

                _isSkippingGameData = value;
                // Written before the early returns, so the helper service sees the switch to true
                // as well as the switch to false.
                _startupHelperService.isSkippingGameData = value;

                if (value) {
                    return;
                }

                if (!IsAnyPendingGameData && !_startupHelperService.isAnyPendingGameData) {
                    return;
                }

                // By this point _isSkippingGameData is already false, so the call passes its skip
                // check and fetches instead of marking the data pending again.
                GetGameDataOnHubConnection();
            }
        }

        // Public Methods
        public Page GetActiveRootPage() {
            // Returns null when pageNavigation has no active page; callers test the result with
            // Unity's implicit bool before using it.
            return pageNavigation.activePage?.GetComponent<Page>();
        }

        /// <summary>
        /// Zenject calls this before Start. Both hubs are initialized here so that PrepareHubs can
        /// connect the game hub later, and the game hub is registered with the close handler here.
        /// </summary>
        [Inject]
        public void InjectServices(
            IApplicationService applicationService,
            IStartupHelperService startupHelperService,
            IGameHub gameHub,
            IGroupHub groupHub,
            IStartupService startupService,
            IEnergyService energyService,
            IAccountService accountService,
            IOneTimeRunService oneTimeRunService,
            IDailyRewardsService dailyRewardService,
            DiContainer diContainer,
            ServiceRunner serviceRunner,
            ResponsePreprocessorService responsePreprocessorService,
            HubCloseHandler hubCloseHandler,
            GameHubBinder gameHubBinder,
            GroupHubBinder groupHubBinder
        ) {
            _applicationService = applicationService;
            _startupHelperService = startupHelperService;
            _energyService = energyService;
            _accountService = accountService;
            _oneTimeRunService = oneTimeRunService;
            _dailyRewardsService = dailyRewardService;
            _responsePreprocessorService = responsePreprocessorService;
            _hubCloseHandler = hubCloseHandler;
            _gameHub = gameHub;
            _gameHub.Initialize();
            _hubCloseHandler.Add(_gameHub);
            _groupHub = groupHub;
            _groupHub.Initialize();
            _startupService = startupService;
            _diContainer = diContainer;
            _serviceRunner = serviceRunner;
            _gameHubBinder = gameHubBinder;
            _groupHubBinder = groupHubBinder;
        }

        /// <summary>
        /// Back handling goes in a fixed order: an open dialog box is escaped first. Otherwise the
        /// top child of the active root page is closed. Only when the root page has no child does
        /// the top of this page's own stack close.
        /// </summary>
        public void OnBackButtonClick() {
            if (DialogBoxManager.current && DialogBoxManager.current.EscapeCurrentDialogBox()) {
                AudioPlayer.instance.Play("AudioBack");
                return;
            }

            var rootPage = GetActiveRootPage();
            
            if (rootPage && rootPage.hasChild) {
                print("Is not Root");
                print(rootPage.stack.depth);
                print((rootPage.stack.Peek() as Page).GetType().Name);
                rootPage.Close();
                AudioPlayer.instance.Play("AudioBack");
            }
            else {
                stack.Peek().Close();
            }
        }

        public void RequestAndShowAd()
        {
            tapsellAds.RequestAndShowAd(null);
        }

        public void SetHeaderVisibility(bool value)
        {
        }

        /// <summary>
        /// Puts the total unseen report count from the startup game data on the bottom navigation
        /// button at index 4 and lets the settings page refresh its own counter. It runs at Start
        /// and after each successful game data fetch.
        /// </summary>
        public void UpdateUnreadReportsCounter() {
            bottomNavigation.buttons[4].unreadCounter.intValue = _startupService.gameData.notSeenReportCount.totalValue;
            settingsUI.UpdateUnreadReportsCounter();
        }

        // Unity Methods
        void Awake() {
            // The token handler is attached inside the continuation, and only when the dependency
            // check reports Available, so Awake itself returns before any subscription exists.
            FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
                if (task.Result == DependencyStatus.Available) {
                    FirebaseMessaging.TokenReceived += FirebaseMessaging_TokenReceived;
                }
            });
        }

        /// <summary>
        /// The initial selection only navigates. Later selections also play a click sound unless
        /// the transition was skipped, and they refresh the header for the newly active root page.
        /// </summary>
        void BottomNavigation_OnSelect(bool initial, bool transitionSkipped) {
            if (initial) {
                pageNavigation.NavigateToPage(bottomNavigation.selectedIndex);
                return;
            }

            pageNavigation.NavigateToPage(bottomNavigation.selectedIndex);

            if (!transitionSkipped) {
                AudioPlayer.instance.Play("AudioClick");
            }
            UpdateHeaderState();
        }

        /// <summary>
        /// Coroutine that yields one frame at a time and finishes only once the game hub connection
        /// reaches Connected.
        /// </summary>
        IEnumerator CheckGameHubConnectivity() {
            while (_gameHub.connection.State != HubConnectionState.Connected) {
                yield return null;
            }
        }

        /// <summary>
        /// Nothing is sent when the received token equals the one already stored on the account.
        /// Any other token goes through SetNotificationToken at high priority, and onFinish reports
        /// completion without looking at the response.
        /// </summary>
        void FirebaseMessaging_TokenReceived(object sender, TokenReceivedEventArgs e) {
            print("Token Received " + e.Token);

            if (_accountService.data.notificationToken == e.Token) {
                return;
            }

            ServiceResponse serviceResponse = null;
            var executorResult = _serviceRunner.Run(_accountService.SetNotificationToken(e.Token, response => {
                serviceResponse = response;
            }), true, AsyncTaskPriority.High);
            executorResult.onFinish = () => {
                return true;
            };
        }

        /// <summary>
        /// A one-time analytics design event fires on the first game hub connection reported by the
        /// one-time-run service. The initial connect does not fetch game data; only later connects
        /// do.
        /// </summary>
        void GameHub_OnConnect(Hub hub, bool initialConnect) {
            if (_oneTimeRunService.CheckIfGameHub()) {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("FirstTimeRun:GameHub", 1f);
            }

            if (initialConnect) {
                return;
            }

            GetGameDataOnHubConnection();
        }

        void GameHub_OnReconnect(Hub hub, string connectionId) {
            GetGameDataOnHubConnection();
        }

        /// <summary>
        /// While skipping, this only marks the data as pending so the IsSkippingGameData setter can
        /// fetch it later. Otherwise it clears the pending flag and runs GetGameData as a
        /// low-priority preprocess, then handles the result in onFinish.
        /// </summary>
        void GetGameDataOnHubConnection() {
            if (IsSkippingGameData) {
                IsAnyPendingGameData = true;
                print("<color=\"yellow\"><b>GetGameDataOnHubConnection: </b> is pending</color>");
                return;
            }

            IsAnyPendingGameData = false;
            print("<color=\"yellow\"><b>GetGameDataOnHubConnection: </b> is resolving</color>");
            ServiceResponse<GameServiceModel[]> gameDataResponse = null;
            var executorResult = _serviceRunner.RunAsPreProcess(() => {
                return _startupHelperService.GetGameData(false, response => {
                    gameDataResponse = response;
                });
            }, false, AsyncTaskPriority.Low);
            executorResult.onFinish = () => {
                // A response already marked handled ends here with no UI refresh and no prompt.
                if (gameDataResponse.isHandled) {
                    return true;
                }

                // On success the game menu is rebound and the unread reports counter refreshed
                // from the new game data.
                if (gameDataResponse.isSucceeded) {
                    print("<color=\"yellow\"><b>GetGameDataOnHubConnection: </b> is successful</color>");
                    homeUI.gameMenuUI.RebindUI();
                    UpdateUnreadReportsCounter();
                    return true;
                }

                MessageBoxResult messageBoxResult;

                // AlreadyLoggedIn gets a fixed error message with retry or quit. Other failures
                // use the response's own prompt, and it offers no retry once the helper service
                // reports consecutive game data errors.
                if (gameDataResponse.resultCode == ApiResultCode.AlreadyLoggedIn) {
                    messageBoxResult = _serviceRunner.Prompt(
                        "امکان ورود همزمان دو کاربر با یک حساب وجود نداره",
                        RetryMode.RetryOrQuit,
                        MessageType.Error
                    );
                }
                else {
                    messageBoxResult = _serviceRunner.Prompt(
                        gameDataResponse,
                        _startupHelperService.isConsecutiveGameDataErrorOccurred
                            ? RetryMode.NoRetry
                            : RetryMode.RetryOrQuit
                    );
                }

                // Retry calls this method again, so the skip check runs again on every attempt.
                // After consecutive errors, closing the prompt resets the error counter and
                // restarts the application; otherwise closing does nothing.
                messageBoxResult.onRetry = GetGameDataOnHubConnection;
                messageBoxResult.onQuit = _applicationService.Quit;
                messageBoxResult.onClose = () => {
                    if (!_startupHelperService.isConsecutiveGameDataErrorOccurred) {
                        return;
                    }

                    _startupHelperService.ResetConsecutiveGameDataErrorCounter();
                    _applicationService.Restart();
                };

                return true;
            };
        }

        /// <summary>
        /// This async void method removes the page handlers first. It clears current only after
        /// both hub disconnects finish, so until then current still refers to this page.
        /// </summary>
        async void OnDestroy() {
            onEachPageOpened -= OnEachPageOpened;
            onEachPageClosed -= OnEachPageClosed;
            await UnprepareHubs();
            current = null;
        }

        /// <summary>
        /// Opening or closing any page can change the top of the active root stack, so both events
        /// refresh the header and the bottom navigation.
        /// </summary>
        void OnEachPageClosed(Page page) {
            UpdateHeaderState();
            UpdateBottomNavigationState();
        }

        void OnEachPageOpened(Page page) {
            UpdateHeaderState();
            UpdateBottomNavigationState();
        }

        /// <summary>
        /// Raised by the response preprocessor. Single throws unless exactly one navigation page
        /// has a GroupContainerUI. That container's pages are reset before a non-retryable error is
        /// shown.
        /// </summary>
        void onYouAreNotInGroup() {
            pageNavigation.pages.Single(rectTransform => rectTransform.GetComponent<GroupContainerUI>()).GetComponent<GroupContainerUI>().ResetPagesToDefaultState();
            _serviceRunner.Prompt("عضویتت در گروه لغو شده", RetryMode.NoRetry, MessageType.Error);
        }

        /// <summary>
        /// The connect and reconnect handlers are attached only after the awaited Connect
        /// completes. After that, both binders get their UI dependencies and the service runner's
        /// running event is hooked.
        /// </summary>
        async Task PrepareHubs() {
            await _gameHub.Connect();
            _gameHub.onConnect += GameHub_OnConnect;
            _gameHub.onReconnect += GameHub_OnReconnect;
            _gameHubBinder.Bind();
            _gameHubBinder.SetDependencies(homeUI.gameMenuUI, this, groupContainerUI);
            _groupHubBinder.Bind();
            _groupHubBinder.SetGroupContainer(groupContainerUI);
            _serviceRunner.onRunning += ServiceRunner_OnRunning;
        }

        void ServiceRunner_OnRunning(bool targetSilentMode, AsyncTaskPriority targetPriority) {
            if (_gameHub.connection.State == HubConnectionState.Connected) {
                return;
            }

            // A wait is queued only when the hub is disconnected and the task is visible and high
            // priority. Silent tasks and lower-priority tasks pass straight through.
            if (targetSilentMode || targetPriority != AsyncTaskPriority.High) {
                return;
            }

            // Queues CheckGameHubConnectivity as a low-priority preprocess, so the service runner
            // waits until the game hub is connected again.
            var executorResult = _serviceRunner.RunAsPreProcess(() => {
                return CheckGameHubConnectivity();
            }, false, AsyncTaskPriority.Low);
            executorResult.onFinish = () => {
                return true;
            };
        }

        /// <summary>
        /// Calls onDone at once when no daily reward day is set. Otherwise it postpones friendly
        /// game request prompts, opens the injected dialog, and calls onDone when the dialog
        /// closes.
        /// </summary>
        void ShowDailyRewardDialog(Action onDone) {
            if (_dailyRewardsService.day == null) {
                onDone();
                return;
            }

            homeUI.gameMenuUI.isPostponingPromptFriendlyGameRequests = true;
            var dialog = DialogBoxManager.Get<DailyRewardDialogBox>("DailyRewardDialogBox");
            _diContainer.InjectGameObject(dialog.gameObject);
            // One step lower sorting order draws this dialog beneath canvases still at its default
            // order.
            dialog.GetComponent<Canvas>().sortingOrder--;
            var dialogBox = dialog.Open();
            dialogBox.onClose += dlgBox => {
                onDone();
            };
        }

        /// <summary>
        /// Runs only while the account's first-run flag is set and clears that flag before the
        /// dialog opens, so later calls go straight to onDone.
        /// </summary>
        void ShowInviteCodeRewardDialog(Action onDone) {
            if (!_accountService.isFirstRun) {
                onDone();
                return;
            }

            _accountService.isFirstRun = false;
            homeUI.gameMenuUI.isPostponingPromptFriendlyGameRequests = true;
            var dialog = DialogBoxManager.Get<RedeemInviterCodeDialogBox>("RedeemInviterCodeDialogBox");
            _diContainer.InjectGameObject(dialog.gameObject);
            dialog.GetComponent<Canvas>().sortingOrder--;
            var dialogBox = dialog.Open();
            dialogBox.onClose += dlgBox => {
                onDone();
            };
        }

        /// <summary>
        /// This is async void. Everything before the await runs in the first frame; the hub
        /// connection and the first-run analytics event follow only after PrepareHubs completes.
        /// </summary>
        async void Start() {
            // With runInBackground false, the player loop pauses while the application is out of
            // focus.
            Application.runInBackground = false;
            current = this;
            onEachPageOpened += OnEachPageOpened;
            onEachPageClosed += OnEachPageClosed;
            header.homePageUI = this;
            header.onOpenShop += shopViewType => {
                UpdateBottomNavigationState();
            };
            bottomNavigation.onSelect += BottomNavigation_OnSelect;
            bottomNavigation.Initialize();
            UpdateUnreadReportsCounter();
            header.SetButtonsVisibility(HeaderButtonVisibility.AllExceptBack);
            header.SetVisibility(true);
            bottomNavigation.SetVisibility(true);
            Open(null);
            // The dialogs run in a chain: invite-code reward, then daily reward, then the
            // tutorial. Each step starts from the previous step's onDone, so a skipped dialog
            // passes control on at once.
            ShowInviteCodeRewardDialog(() => {
                ShowDailyRewardDialog(TutorialDirector.instance.Play);
            });
            _responsePreprocessorService.onYouAreNotInGroup += onYouAreNotInGroup;
            AudioPlayer.instance.Play("AudioBackgroundMusic");

            await PrepareHubs();

            if (_oneTimeRunService.CheckIfHomePageUI()) {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("FirstTimeRun:HomePageUI", 1f);
            }
        }

        /// <summary>
        /// Binders are unbound and hub handlers detached before either hub disconnects. The service
        /// runner handler is removed only after both disconnects have been awaited.
        /// </summary>
        async Task UnprepareHubs() {
            _gameHubBinder.Unbind();
            _groupHubBinder.Unbind();
            _gameHub.onConnect -= GameHub_OnConnect;
            _gameHub.onReconnect -= GameHub_OnReconnect;
            _hubCloseHandler.Remove(_gameHub);
            _hubCloseHandler.Remove(_groupHub);
            await _gameHub.Disconnect();
            await _groupHub.Disconnect();
            _serviceRunner.onRunning -= ServiceRunner_OnRunning;
        }

        /// <summary>
        /// Every frame, F7 opens the daily reward dialog directly and Escape triggers back handling
        /// unless a tutorial is playing. Energy and VIP expiry are also updated against server
        /// time.
        /// </summary>
        void Update() {
            if (Input.GetKeyDown(KeyCode.F7)) {
                DialogBoxManager.Get<DailyRewardDialogBox>("DailyRewardDialogBox").Open();
            }

            if (Input.GetKeyUp(KeyCode.Escape) && !TutorialDirector.instance.isPlaying) {
                OnBackButtonClick();
            }

            _energyService.UpdateUserEnergies(ServerTime.now);
            _accountService.UpdateVipExpirationDate();
        }

        /// <summary>
        /// The bar shows only at the top level of each root page: depth 1 for shop, statistics and
        /// settings, depth 2 for home, and depth 2 or less for groups. Example: a page opened over
        /// home makes depth 3 and hides the bar. Other root types leave visibility unchanged.
        /// </summary>
        void UpdateBottomNavigationState() {
            var rootPage = GetActiveRootPage();

            if (!rootPage) {
                return;
            }

            var type = rootPage.stack.Peek().GetType();

            switch (rootPage.GetType()) {
            case { } currentType when currentType == typeof(ShopUI):
                bottomNavigation.SetVisibility(rootPage.stack.depth == 1);
                break;
            case { } currentType when currentType == typeof(StatisticsUI):
                bottomNavigation.SetVisibility(rootPage.stack.depth == 1);
                break;
            case { } currentType when currentType == typeof(HomeUI):
                bottomNavigation.SetVisibility(rootPage.stack.depth == 2);
                break;
            case { } currentType when currentType == typeof(GroupContainerUI):
                print(String.Join(", ", rootPage.stack.Select(p => (p as Page).name)));
                bottomNavigation.SetVisibility(rootPage.stack.depth <= 2);
                break;
            case { } currentType when currentType == typeof(SettingsUI):
                bottomNavigation.SetVisibility(rootPage.stack.depth == 1);
                break;
            }
        }

        /// <summary>
        /// Header state comes from the root page type and, for home and groups, from the page on
        /// top of the root's stack. Shop and statistics always hide the header.
        /// </summary>
        void UpdateHeaderState() {
            var rootPage = GetActiveRootPage();

            if (!rootPage) {
                return;
            }
            switch (rootPage.GetType()) {
                // shopPage
                case Type currentType when currentType == typeof(ShopUI):
                    header.SetVisibility(false);
                    break;
                //statisticsPage
                case Type currentType when currentType == typeof(StatisticsUI):
                    header.SetVisibility(false);
                    break;
                case Type currentType when currentType == typeof(HomeUI): {
                    var type = rootPage.stack.Peek().GetType();
                    print(type.Name);
                    switch (type) {
                        case Type t when t == typeof(GameStatusUI):
                            header.SetButtonsVisibility(HeaderButtonVisibility.Back | HeaderButtonVisibility.Help);
                            header.SetVisibility(true);
                            break;
                        case Type t when t == typeof(GameChatUI):
                            header.SetButtonsVisibility(HeaderButtonVisibility.Back);
                            header.SetVisibility(true);
                            break;
                        // getReadyUI
                        case Type t when t == typeof(GetReadyUI):
                        case Type t2 when t2 == typeof(GameRewardUI):
                            header.SetVisibility(false);
                            break;
                        case Type t when t == typeof(QuestionUI):
                            // A question opened in View mode shows a Back-only header; any other
                            // view mode hides the header.
                            if ((rootPage.stack.Peek() as QuestionUI).viewMode == QuestionViewMode.View) {
                                header.SetButtonsVisibility(HeaderButtonVisibility.Back);
                                header.SetVisibility(true);
                                break;
                            }

                            header.SetVisibility(false);
                            break;
                        case Type t when t == typeof(AvatarShopUI):
                            header.SetButtonsVisibility(HeaderButtonVisibility.Coins | HeaderButtonVisibility.Back);
                            header.SetVisibility(true);
                            break;
                        case Type t when t == typeof(LeagueUI):
                            header.SetButtonsVisibility(HeaderButtonVisibility.Back | HeaderButtonVisibility.Help);
                            header.SetVisibility(true);
                            break;
                        default:
                            // Other home pages get challenge code, coins and help, plus Back once
                            // the stack is deeper than 2. Example: depth 2 shows no Back, and
                            // depth 3 adds it.
                            header.SetButtonsVisibility(
                                rootPage.stack.depth > 2
                                    ? HeaderButtonVisibility.ChallengeCode | HeaderButtonVisibility.Coins |
                                      HeaderButtonVisibility.Help | HeaderButtonVisibility.Back
                                    : HeaderButtonVisibility.ChallengeCode | HeaderButtonVisibility.Coins |
                                      HeaderButtonVisibility.Help
                            );
                            header.SetVisibility(true);
                            break;
                    }

                    break;
                }
                case Type currentType when currentType == typeof(GroupContainerUI): {
                    var type = rootPage.stack.Peek().GetType();
                    switch (type) {
                        case Type t when t == typeof(Groups.Browse.Search.Profile.GroupProfileUI):
                        case Type t2 when t2 == typeof(Groups.Browse.Editor.GroupEditorUI): 
                        case Type t3 when t3 == typeof(QuestionUI):
                            header.SetButtonsVisibility(HeaderButtonVisibility.Back);
                            header.SetVisibility(true);
                            break;
                        case Type t when t == typeof(GroupGameUI):
                        // groupGameStatusUI
                        case Type t2 when t2 == typeof(GroupGameStatusUI):
                        case Type t3 when t3 == typeof(GroupGameHistoryUI):
                            header.SetButtonsVisibility(HeaderButtonVisibility.Back | HeaderButtonVisibility.Help);
                            header.SetVisibility(true);
                            break;
                        // Any group page not listed above hides the header.
                        default:
                            header.SetVisibility(false);
                            break;
                    }

                    break;
                }
                case Type currentType when currentType == typeof(SettingsUI): {
                    // Settings shows a Back-only header below its root page and hides the header
                    // at depth 1.
                    if (rootPage.stack.depth > 1) {
                        header.SetButtonsVisibility(HeaderButtonVisibility.Back);
                        header.SetVisibility(true);
                        break;
                    }

                    header.SetVisibility(false);
                    break;
                }
            }
        }

        /// <summary>
        /// Asks for confirmation with a Yes/No warning box. Only Yes runs the base CloseQuery; any
        /// other choice does nothing.
        /// </summary>
        protected override void CloseQuery() {
            (DialogBoxManager.Get<MessageBox>().Open(
                "هشدار",
                "میخوای خارج بشی؟", MessageBox.Button.Yes | MessageBox.Button.No, MessageType.Warning) as DialogBox)
                .onClose +=
                (DialogBox d) => {
                    if ((d as MessageBox).selectedButton == MessageBox.Button.Yes) {
                        base.CloseQuery();
                    }
                };
        }

        /// <summary>
        /// Closing the home page quits the application.
        /// </summary>
        protected override void OnClose() {
            _applicationService.Quit();
        }
    }
}
