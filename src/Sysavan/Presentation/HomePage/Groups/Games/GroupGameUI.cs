/*
 * Hosts the group game page and switches its content among a user-selection panel, a search panel
 * and an active-game panel, according to the group state fetched from IGroupGameService.
 * GetGroupGameState fetches that state. UpdateUI then stores the reward and timing settings,
 * destroys whatever panel exists, and instantiates the panel for the status through the Zenject
 * container under contentPanel. Panels call back into this page to start a search, start or view a
 * game, or report that a search or game time has ended, and most of these paths fetch the state
 * again. Every service call here uses the same pattern: a callback stores the response, and an
 * onFinish handler reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using Sysavan.Core.Views;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.HomePage.Groups.Games.Active;
using Sysavan.Presentation.HomePage.Groups.Games.History;
using Sysavan.Presentation.HomePage.Groups.Games.Search;
using Sysavan.Presentation.HomePage.Groups.Games.SelectUsers;
using Sysavan.Presentation.HomePage.Groups.Games.Status;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.GroupGames;
using Zenject;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Groups.Games
{
    public class GroupGameUI : Page
    {
        public RectTransform contentPanel;
        public GroupActiveGameUI groupActiveGameUIPrefab;
        public GroupGameHistoryUI groupGameHistoryUI;
        public GroupGameSearchUI groupGameSearchUsersUIPrefab;
        public GroupGameSelectUsersUI groupGameSelectUsersUIPrefab;
        public GroupGameStatusUI groupGameStatusUI;
        public Button historyButton;
        public RectTransform topBar;
        public SliderButton volunteerSwitch;
        
        private IApplicationService _applicationService;
        
        /// <summary>
        /// Ids of the users picked in the selection panel. They are updated on each selection
        /// change and handed back to a newly built selection panel by UpdateUI, so a picked set
        /// survives a state refresh.
        /// </summary>
        private long[] _currentSelectedUsers;
        
        private DiContainer _diContainer;
        
        /// <summary>
        /// After UpdateUI, at most one of these three panel fields points to a live panel, because
        /// UpdateUI destroys all of them before creating the one for the new status.
        /// </summary>
        private GroupActiveGameUI _groupActiveGameUI;
        
        private GroupGameSearchUI _groupGameSearchUsersUI;
        
        private GroupGameSelectUsersUI _groupGameSelectUsersUI;
        
        private IGroupGameService _groupGameService;
        
        private ServiceRunner _serviceRunner;
        
        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it is null before this component wakes and
        /// after it is destroyed.
        /// </summary>
        public static GroupGameUI instance { get; private set; }

        /// <summary>
        /// These values are copied from the last group state in UpdateUI and stay zero, or null for
        /// participantNumbers, until one arrives. The help text and the status page read them.
        /// </summary>
        public int coinRewardForLosing { get; private set; }

        public int coinRewardForTying { get; private set; }

        public int coinRewardForWinning { get; private set; }

        public int gameDurationHours { get; private set; }

        public int gameEntryCoins { get; private set; }

        /// <summary>
        /// Set by UpdateUI and by a successful StartSearch. SetVolunteerState reads it to choose
        /// which panel receives the new volunteer state.
        /// </summary>
        public GroupGameStatus groupGameStatus { get; private set; }

        public int[] participantNumbers { get; private set; }
        

        /// <summary>
        /// Fetches the group state at high priority. The service callback fills serviceResponse
        /// before onFinish reads it. A response already handled elsewhere is ignored. A success
        /// goes to UpdateUI with its state cast to GroupGameStatus. Anything else is shown through
        /// Prompt with no retry.
        /// </summary>
        public void GetGroupGameState()
        {
            ServiceResponse<GroupStateServiceOutput> serviceResponse = null;

            _serviceRunner.Run(_groupGameService.GetGroupState(response =>
                    {
                        serviceResponse = response;
                    }), false, AsyncTaskPriority.High)
                .onFinish = () =>
            {
                if (serviceResponse.isHandled)
                {
                    return true;
                }

                if (serviceResponse.isSucceeded)
                {
                    UpdateUI((GroupGameStatus) serviceResponse.output.state, serviceResponse.output);
                    return true;
                }

                _serviceRunner.Prompt(serviceResponse, RetryMode.NoRetry);

                return true;
            };
        }
        /// <summary>
        /// Zenject calls this through the Inject attribute. Every service call on the page uses
        /// these fields, so injection has to happen before any of them runs.
        /// </summary>
        [Inject]

        public void
            InjectServices(ServiceRunner serviceRunner, IGroupGameService groupGameService, DiContainer diContainer,
                IApplicationService applicationService)
        {
            _serviceRunner = serviceRunner;
            _groupGameService = groupGameService;
            _diContainer = diContainer;
            _applicationService = applicationService;
        }
        /// <summary>
        /// Registers the page as instance and wires the controls. Toggling the volunteer switch
        /// plays a click and sends the new ready state. An error or time-up from the status page
        /// closes it and fetches the group state again, so the panels match the server.
        /// </summary>
        private void Awake()
        {
            instance = this;
            volunteerSwitch.onValueChanged += active =>
            {
                AudioPlayer.instance.Play("AudioClick");
                SetVolunteerState(active);
            };
            groupGameStatusUI.onError += resultCode =>
            {
                groupGameStatusUI.Close();
                GetGroupGameState();
            };
            groupGameStatusUI.onTimeIsUp += () =>
            {
                groupGameStatusUI.Close();
                OnTimeIsUp();
            };
            historyButton.onClick.AddListener(HistoryButton_OnClick);
        }
        private void GroupGameSelectUserUI_OnSelectUser()
        {
            // Called by the selection panel whenever the selection changes; only the user ids are
            // kept.
            _currentSelectedUsers = _groupGameSelectUsersUI.GetSelectedUsers().Select(u => u.id).ToArray();
        }

        /// <summary>
        /// Hides the top bar and content and detaches the header help handler. Show reverses both,
        /// so this page's help balloon is reachable only while its content is visible.
        /// </summary>
        private void Hide()
        {
            topBar.gameObject.SetActive(false);
            contentPanel.gameObject.SetActive(false);

            HomePageUI.current.header.onHelpButtonClick -= OnHelpButtonClick;
        }

        /// <summary>
        /// Fetches past games. An empty list only shows a message and leaves this page visible.
        /// Otherwise this page is hidden and the history page opens with the entries reversed from
        /// the service's order.
        /// </summary>
        private void HistoryButton_OnClick()
        {
            AudioPlayer.instance.Play("AudioClick");

            ServiceResponse<IEnumerable<GroupGameHistoryServiceOutput>> serviceResponse = null;

            _serviceRunner.Run(
                _groupGameService.GetGameHistories(response =>
                {
                    serviceResponse = response;
                }),
                false, AsyncTaskPriority.High).onFinish = () =>
            {
                if (serviceResponse.isHandled)
                {
                    return true;
                }

                if (serviceResponse.isSucceeded)
                {
                    if (serviceResponse.output.Count() == 0)
                    {
                        DialogBoxManager.Get<MessageBox>().Open("پیغام", "موردی برای نمایش وجود نداره");
                        return true;
                    }

                    Hide();

                    groupGameHistoryUI.Open(this);
                    groupGameHistoryUI.Initialize(serviceResponse.output.Reverse().ToList());

                    return true;
                }

                _serviceRunner.Prompt(serviceResponse, RetryMode.NoRetry);
                return true;
            };
        }

        private void OnDestroy()
        {
            instance = null;
        }

        /// <summary>
        /// The help text interpolates the per-star coin rewards from the last group state, so it
        /// shows zeros if no state has been loaded yet.
        /// </summary>
        private void OnHelpButtonClick()
        {
            AudioPlayer.instance.Play("AudioClick");

            HomePageUI.current.header.OpenHelpBalloonBox("قوانین بازی گروهی",
                $"مدیر یا معاون باید شرکت کننده‌ها رو انتخاب کنه.\nبهتره که افرادی انتخاب بشن که وضعیتشون روی حالت\n«هستم» هست. حالت پیشفرض افراد «هستم» هست.\n\nهر شرکت کننده حق داره دوبار بازی کنه.\nامتیاز گروه با توجه به ستاره‌های روشن محاسبه می‌شه\n(باید حتما کل نوبت رو تموم کنی و گرنه هیچ امتیازی\nبه تو و گروه تعلق نمی‌گیره)\n\nیک موضوع رو دوبار میشه انتخاب کرد ولی فقط تعداد\nستاره‌های بیشتر نسبت به بیشترین بازیکن قبلی\nحساب و به امتیاز گروه اضافه می‌شه (ستاره‌های کمرنگ\nحساب نمی‌شه و فقط امتیازش به بازیکن داده می‌شه)\nبازیکن می‌تونه دو موضوع یکسان هم انتخاب کنه.\n\nسکه جایزه: بر اساس همه ستاره‌های کاربر حساب می‌شه\nسکه تیم برنده: تعداد ستاره‌های بازیکن * {coinRewardForWinning}\nسکه دو تیم مساوی: تعداد ستاره‌های بازیکن * {coinRewardForTying}\nسکه تیم بازنده: تعداد ستاره‌های بازیکن * {coinRewardForLosing}");
        }

        /// <summary>
        /// A failed search leaves the panels unchanged. A successful one fetches the state so that
        /// UpdateUI rebuilds the panel for whatever status the server now reports.
        /// </summary>
        private void OnSearchDone(bool successful)
        {
            if (!successful)
            {
                return;
            }

            GetGroupGameState();
        }

        private void OnTimeIsUp()
        {
            GetGroupGameState();
        }

        /// <summary>
        /// Sends the ready state. On success it is shown on the selection or search panel,
        /// whichever matches groupGameStatus; for any other status nothing else changes.
        /// </summary>
        private void SetVolunteerState(bool active)
        {
            ServiceResponse serviceResponse = null;

            _serviceRunner.Run(
                _groupGameService.SetReadyState(active, response =>
                {
                    serviceResponse = response;
                }),
                false, AsyncTaskPriority.High).onFinish = () =>
            {
                if (serviceResponse.isHandled)
                {
                    return true;
                }

                if (serviceResponse.isSucceeded)
                {
                    switch (groupGameStatus)
                    {
                        case GroupGameStatus.SelectUsers:
                            _groupGameSelectUsersUI.SetCurrentUserVolunteerState(active);

                            break;

                        case GroupGameStatus.Search:
                            _groupGameSearchUsersUI.SetCurrentUserVolunteerState(active);

                            break;
                    }

                    return true;
                }

                // On failure the user can retry or quit. Retry resends the request only when the
                // internet was unreachable; otherwise it restarts the application.
                var messageBoxResult = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);

                messageBoxResult.onRetry = () =>
                {
                    if (serviceResponse.isInternetNotReachable)
                    {
                        SetVolunteerState(active);
                    }
                    else
                    {
                        _applicationService.Restart();
                    }
                };

                messageBoxResult.onQuit = _applicationService.Quit;

                return true;
            };
        }

        private void Show()
        {
            topBar.gameObject.SetActive(true);
            contentPanel.gameObject.SetActive(true);

            HomePageUI.current.header.onHelpButtonClick += OnHelpButtonClick;
        }

        /// <summary>
        /// Fetches the current game. On success this page hides and the status page opens in
        /// CurrentGame mode with the stored duration and entry coins.
        /// </summary>
        private void StartGame()
        {
            ServiceResponse<GroupGameServiceOutput> serviceResponse = null;

            _serviceRunner.Run(
                _groupGameService.GetCurrentGame(response =>
                {
                    serviceResponse = response;
                }),
                false, AsyncTaskPriority.High).onFinish = () =>
            {
                if (serviceResponse.isHandled)
                {
                    return true;
                }

                if (serviceResponse.isSucceeded)
                {
                    Hide();

                    groupGameStatusUI.Open(this);
                    groupGameStatusUI.Initialize(serviceResponse.output, GroupGameStatusViewMode.CurrentGame,
                        gameDurationHours, gameEntryCoins);

                    return true;
                }

                // A GameNotFound result refreshes the group state instead of prompting. Any other
                // failure offers a retry that calls StartGame again.
                if (serviceResponse.resultCode == ApiResultCode.GameNotFound)
                {
                    GetGroupGameState();

                    return true;
                }

                _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrCancel).onRetry = StartGame;

                return true;
            };
        }

        /// <summary>
        /// Starts a search with the selected users' ids. On success the selection panel is
        /// destroyed and a search panel is built from the same users without fetching the state.
        /// groupGameStatus is set to Search directly so that later volunteer changes reach the new
        /// panel.
        /// </summary>
        private void StartSearch()
        {
            var users = _groupGameSelectUsersUI.GetSelectedUsers();

            ServiceResponse serviceResponse = null;

            _serviceRunner.Run(
                _groupGameService.StartSearching(users.Select(user => user.id).ToArray(), response =>
                {
                    serviceResponse = response;
                }),
                false, AsyncTaskPriority.High).onFinish = () =>
            {
                if (serviceResponse.isHandled)
                {
                    return true;
                }

                if (serviceResponse.isSucceeded)
                {
                    Destroy(_groupGameSelectUsersUI.gameObject);

                    _groupGameSearchUsersUI =
                        _diContainer.InstantiatePrefab(groupGameSearchUsersUIPrefab, contentPanel)
                            .GetComponent<GroupGameSearchUI>();
                    _groupGameSearchUsersUI.Initialize(users, OnSearchDone);

                    groupGameStatus = GroupGameStatus.Search;

                    return true;
                }

                MessageBoxResult messageBoxResult = null;

                // Permission and already-started failures show a warning and then fall through to
                // the shared retry and quit wiring below. A user missing from the group shows a
                // warning that refreshes the state when closed, and returns early, so no retry or
                // quit handlers are set.
                switch (serviceResponse.resultCode)
                {
                    case ApiResultCode.PermissionNotAllowed:
                        messageBoxResult = _serviceRunner.Prompt("دسترسی این کار رو نداری",
                            RetryMode.NoRetry, MessageType.Warning);
                        break;

                    case ApiResultCode.AlreadyDone:
                        messageBoxResult = _serviceRunner.Prompt("کاربر دیگه‌ای جستجوی بازی گروهی رو شروع کرده",
                            RetryMode.NoRetry, MessageType.Warning);
                        break;

                    case ApiResultCode.UserNotFoundInGroup:
                        _serviceRunner.Prompt("یکی از کاربرها مجاز به بازی گروهی نیست",
                            RetryMode.NoRetry, MessageType.Warning).onClose += GetGroupGameState;
                        return true;
                    default:
                        messageBoxResult = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                        break;
                }

                // Retry starts the search again only when the internet was unreachable; any other
                // retry restarts the application.
                messageBoxResult.onRetry = () =>
                {
                    if (serviceResponse.isInternetNotReachable)
                    {
                        StartSearch();
                    }
                    else
                    {
                        _applicationService.Restart();
                    }
                };

                messageBoxResult.onQuit = _applicationService.Quit;

                return true;
            };
        }

        /// <summary>
        /// Copies the settings from the state, destroys any existing panel, then creates the one
        /// for the given status. Statuses other than SelectUsers, Search and ActiveGame leave
        /// contentPanel empty.
        /// </summary>
        private void UpdateUI(GroupGameStatus groupGameStatus, GroupStateServiceOutput groupStateServiceOutput)
        {
            gameDurationHours = groupStateServiceOutput.gameDurationHours;
            participantNumbers = groupStateServiceOutput.participantNumbers;
            coinRewardForLosing = groupStateServiceOutput.coinRewardForLosing;
            coinRewardForTying = groupStateServiceOutput.coinRewardForTying;
            coinRewardForWinning = groupStateServiceOutput.coinRewardForWinning;
            gameEntryCoins = groupStateServiceOutput.startGameCoins;

            // A destroyed Unity object tests as false, so only panels still alive are destroyed.
            // Destroy takes effect at the end of the frame, so the old and new panels briefly
            // coexist.
            if (_groupGameSelectUsersUI)
            {
                Destroy(_groupGameSelectUsersUI.gameObject);
            }

            if (_groupGameSearchUsersUI)
            {
                Destroy(_groupGameSearchUsersUI.gameObject);
            }

            if (_groupActiveGameUI)
            {
                Destroy(_groupActiveGameUI.gameObject);
            }

            // The parameter shadows the property, hence the explicit this.
            this.groupGameStatus = groupGameStatus;
            // The switch is set to the server's ready state through SetValueSilently. The Awake
            // handler sends the state back to the server whenever onValueChanged fires.
            volunteerSwitch.SetValueSilently(groupStateServiceOutput.userReadyState);

            switch (groupGameStatus)
            {
                case GroupGameStatus.SelectUsers:
                    _groupGameSelectUsersUI =
                        _diContainer.InstantiatePrefab(groupGameSelectUsersUIPrefab, contentPanel)
                            .GetComponent<GroupGameSelectUsersUI>();
                    // The selection panel receives the remembered selection, plus callbacks for
                    // starting a search, viewing a past game and recording a selection change.
                    _groupGameSelectUsersUI.Initialize(groupStateServiceOutput, participantNumbers,
                        _currentSelectedUsers, StartSearch, ViewGameHistory, GroupGameSelectUserUI_OnSelectUser);

                    break;

                case GroupGameStatus.Search:
                    _groupGameSearchUsersUI =
                        _diContainer.InstantiatePrefab(groupGameSearchUsersUIPrefab, contentPanel)
                            .GetComponent<GroupGameSearchUI>();
                    _groupGameSearchUsersUI.Initialize(groupStateServiceOutput.users.ToArray(), OnSearchDone);

                    break;

                case GroupGameStatus.ActiveGame:
                    _groupActiveGameUI =
                        _diContainer.InstantiatePrefab(groupActiveGameUIPrefab, contentPanel)
                            .GetComponent<GroupActiveGameUI>();
                    // The active panel calls StartGame to open the current game and OnTimeIsUp to
                    // refresh the state.
                    _groupActiveGameUI.Initialize(groupStateServiceOutput, StartGame, OnTimeIsUp);
                    break;
            }
        }

        /// <summary>
        /// Called by the selection panel with a past game. It hides this page and opens the status
        /// page in History mode.
        /// </summary>
        private void ViewGameHistory(GroupGameServiceOutput data)
        {
            Hide();

            groupGameStatusUI.Open(this);
            groupGameStatusUI.Initialize(data, GroupGameStatusViewMode.History, gameDurationHours, gameEntryCoins);
        }
        
        /// <summary>
        /// Activates the GameObject only on the first open, then always shows the bar, the content
        /// and the help handler.
        /// </summary>
        public override void OnOpen(bool initial)
        {
            if (initial)
            {
                gameObject.SetActive(true);
            }

            Show();
        }

        /// <summary>
        /// Rebuilds the panels from a state the caller already fetched, without a service call.
        /// </summary>
        public void Open(IPage parent, GroupGameStatus groupGameStatus, GroupStateServiceOutput groupStateServiceOutput)
        {
            UpdateUI(groupGameStatus, groupStateServiceOutput);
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
