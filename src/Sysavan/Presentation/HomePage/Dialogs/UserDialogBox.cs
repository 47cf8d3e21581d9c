/*
 * Shows a user's card with up to four action buttons: add friend, request a friendly game, view
 * profile and cancel. Open stores the user data, fills the info view and passes the button flags
 * through SetButtons, which drops the social actions when the card belongs to the signed-in
 * account. A click goes to OnButtonClick, which records selectedButton, raises the matching click
 * event and starts a call through ServiceRunner. The result is read in onFinish. A successful
 * add-friend or friendly-game call closes the dialog before raising its Done event. The profile
 * path opens a ProfileDialogBox and raises onProfileDone. Failures show a prompt.
 */
using System;
using Sysavan.Core.Dialogs;
using Sysavan.Core.Views;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.Avatars;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Startup.GameData;
using Sysavan.Services.Models.Users;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Button = UnityEngine.UI.Button;

namespace Sysavan.Presentation.HomePage.Dialogs
{
    public class UserDialogBox : DialogBox
    {
        public UserInfoView userInfoView;
        [Header("Buttons")]public Button addFriendButton;public Button cancelButton;public Button profileButton;public Button requestFriendlyGameButton;
        
        /// <summary>
        /// Bit flags combined with | to choose which buttons are visible; BTN_ALL_BUTTONS is
        /// 1|2|4|8 = 15.
        /// </summary>
        public const int BTN_NONE = 0;
        public const int BTN_ADD_FRIEND = 1 << 0;
        public const int BTN_REQUEST_FRIENDLY_GAME = 1 << 1;
        public const int BTN_PROFILE = 1 << 2;
        public const int BTN_CANCEL = 1 << 3;
        public const int BTN_ALL_BUTTONS = BTN_ADD_FRIEND | BTN_REQUEST_FRIENDLY_GAME | BTN_PROFILE | BTN_CANCEL;

        int _buttonFlags;

        IAccountService _accountService;
        IApplicationService _applicationService;
        ServiceRunner _serviceRunner;

        DiContainer _diContainer;

        IFriendHelperService _friendHelperService;
        IGameHelperService _gameHelperService;
        IStartupService _startupService;
        IUsersService _userService;
        
        public virtual int buttonFlags
        {
            get => _buttonFlags;
            // Shows each button whose bit is set and hides the rest; for example, 12 (profile |
            // cancel) leaves only the profile and cancel buttons visible. Null buttons are
            // skipped.
            set
            {
                _buttonFlags = value;

                addFriendButton?.gameObject.SetActive((value & BTN_ADD_FRIEND) != 0);
                requestFriendlyGameButton?.gameObject.SetActive((value & BTN_REQUEST_FRIENDLY_GAME) != 0);
                profileButton?.gameObject.SetActive((value & BTN_PROFILE) != 0);
                cancelButton?.gameObject.SetActive((value & BTN_CANCEL) != 0);
            }
        }
        /// <summary>
        /// Bit of the last clicked button, or BTN_NONE when OnButtonClick got a sender that matches
        /// none of the buttons.
        /// </summary>
        public int selectedButton { get; protected set; }

        public string userAvatarPartIds { get; private set; }
        public string userDisplayName { get; private set; }
        public long userId { get; private set; }
        public int userLevel { get; private set; }
        public int userScore { get; private set; }

        public event Action onAddFriendButtonClick;
        public event Action onAddFriendDone;
        public event Action onProfileButtonClick;
        public event Action<UserStatsServiceOutput> onProfileDone;
        public event Action onRequestFriendlyGameButtonClick;
        public event Action onRequestFriendlyGameDone;

        public override void Escape()
        {
            // Escape acts only while the cancel button is enabled. It then behaves like a cancel
            // click: it plays the click sound and closes the dialog.
            if ((buttonFlags & BTN_CANCEL) != 0)
            {
                base.Escape();
                OnButtonClick(cancelButton);
            }
        }

        [Inject]
        public void InjectServices(
            ServiceRunner serviceRunner,
            IUsersService usersService,
            IAccountService accountService,
            IGameHelperService gameHelperService,
            IStartupService startupService,
            IFriendHelperService friendHelperService,
            IApplicationService applicationService,
            DiContainer diContainer)
        {
            _serviceRunner = serviceRunner;
            _userService = usersService;
            _accountService = accountService;
            _gameHelperService = gameHelperService;
            _startupService = startupService;
            _friendHelperService = friendHelperService;
            _applicationService = applicationService;
            _diContainer = diContainer;
        }

        public UserDialogBox Open(string title, long userId, string displayName, string avatarPartIds, int level, int score, int buttonFlags = BTN_ALL_BUTTONS)
        {
            this.title = title;

            this.userId = userId;
            userDisplayName = displayName;
            userLevel = level;
            userScore = score;
            userAvatarPartIds = avatarPartIds;

            userInfoView.Set(userId, displayName, avatarPartIds, 0, level, score);

            SetButtons(buttonFlags);

            base.Open();

            return this;
        }

        /// <summary>
        /// Used when only the id is known. It hides the info view and enables all buttons; only
        /// title and userId are updated, so the other user properties keep the values from an
        /// earlier Open.
        /// </summary>
        public UserDialogBox Open(string title, long userId)
        {
            this.title = title;

            this.userId = userId;

            userInfoView.gameObject.SetActive(false);

            SetButtons(BTN_ALL_BUTTONS);

            base.Open();

            return this;
        }

        public UserDialogBox SetButtons(int buttonFlags)
        {
            // On the signed-in user's own card the add-friend and friendly-game bits are cleared.
            // Each subtraction runs only when its bit is set, so it acts as a bit clear; for
            // example, 15 becomes 14, then 12.
            if (userId == _accountService.userId)
            {
                if ((buttonFlags & BTN_ADD_FRIEND) != 0)
                    buttonFlags = buttonFlags - 1;

                if ((buttonFlags & BTN_REQUEST_FRIENDLY_GAME) != 0)
                    buttonFlags = buttonFlags - 2;
            }

            this.buttonFlags = buttonFlags;

            return this;
        }

        protected override void Awake()
        {
            base.Awake();

            // Every button is routed to OnButtonClick, which tells them apart by reference.
            addFriendButton?.onClick.AddListener(() => OnButtonClick(addFriendButton));
            requestFriendlyGameButton?.onClick.AddListener(() => OnButtonClick(requestFriendlyGameButton));
            profileButton?.onClick.AddListener(() => OnButtonClick(profileButton));
            cancelButton?.onClick.AddListener(() => OnButtonClick(cancelButton));
        }

        protected virtual void OnButtonClick(Button sender)
        {
            AudioPlayer.instance.Play("AudioClick");

            // Each branch sets selectedButton and raises its click event before the service call
            // starts, so listeners run before any result arrives. The Done events are passed on
            // and raised later.
            if (sender == addFriendButton)
            {
                selectedButton = BTN_ADD_FRIEND;

                onAddFriendButtonClick?.Invoke();

                AddFriend(onAddFriendDone);
            }
            else if (sender == requestFriendlyGameButton)
            {
                selectedButton = BTN_REQUEST_FRIENDLY_GAME;

                onRequestFriendlyGameButtonClick?.Invoke();

                RequestFriendlyGame(userId, onRequestFriendlyGameDone);
            }
            else if (sender == profileButton)
            {
                selectedButton = BTN_PROFILE;

                onProfileButtonClick?.Invoke();

                ShowUserProfile(userId, onProfileDone);
            }
            else if (sender == cancelButton)
            {
                selectedButton = BTN_CANCEL;

                Close();
            }
            else
                selectedButton = BTN_NONE;
        }

        void AddFriend(Action onDone)
        {
            // Returns silently for the user's own id. It warns without calling the service when
            // the user is already a friend or the friend count has reached 50.
            if (_accountService.userId == userId)
                return;

            if (_friendHelperService.IsFriend(userId))
            {
                _serviceRunner.Prompt("این کاربر در لیست دوستات هست", RetryMode.NoRetry, MessageType.WARNING);

                return;
            }

            if (_friendHelperService.friendCount >= 50)
            {
                _serviceRunner.Prompt("بیشتر از این نمیتونی به لیست دوستات اضافه کنی", RetryMode.NoRetry, MessageType.WARNING);

                return;
            }

            // The response is captured through the callback and read later in onFinish.
            ServiceResponse<FriendServiceModel> result = null;

            _serviceRunner.Run(_accountService.AddFriend(userId, userDisplayName, userLevel, userScore, userAvatarPartIds, response => result = response))
                .onFinish = () =>
                {
                    // A response already marked as handled skips all further UI here.
                    if (result.isHandled)
                        return true;
                    
                    // On success the dialog closes, and onDone is raised from the close callback,
                    // so it runs after closing.
                    if (result.isSucceeded)
                        Close().onClose += dialogBox => onDone?.Invoke();
                    else
                    {
                        var retry = _serviceRunner.Prompt(result, RetryMode.RetryOrQuit);

                        // Retry sends the request again only when the network was unreachable; any
                        // other failure restarts the application.
                        retry.onRetry = () =>
                            {   
                                if (result.isInternetNotReachable)
                                    AddFriend(onDone);
                                else
                                    _applicationService.Restart();
                            };

                        retry.onQuit = _applicationService.Quit;
                    }

                    return true;
                };
        }

        ProfileDialogBox CreateProfileDialogBox()
        {
            // Fetches the dialog by its type name and injects this container's dependencies into
            // its GameObject before it is opened.
            var result = DialogBoxManager.Get<ProfileDialogBox>(nameof(ProfileDialogBox));

            _diContainer.InjectGameObject(result.gameObject);

            return result;
        }

        void GetUserProfile(long userId, Action<UserStatsServiceOutput> onDone)
        {
            ServiceResponse<UserStatsServiceOutput> result = null;

            _serviceRunner.Run(_userService.GetUserStats(userId, response => result = response))
                .onFinish = () =>
                            {
                                if (result.isHandled)
                                    return true;

                                // onDone is called without a null check, which works because
                                // ShowUserProfile always passes a lambda. If the retry prompt is
                                // cancelled, the flow ends without calling onDone.
                                if (result.isSucceeded)
                                    onDone(result.output);
                                else
                                {
                                    _serviceRunner
                                        .Prompt(result, RetryMode.RetryOrCancel)
                                        .onRetry = () => GetUserProfile(userId, onDone);
                                }

                                return true;
                            };
        }

        void RequestFriendlyGame(long userId, Action onDone)
        {
            // With no friendly games left today, no request is sent. onDone is raised when the
            // warning prompt closes, and this dialog stays open.
            if (_gameHelperService.numberOfFriendlyGamesLeftPerDay == 0)
            {
                _serviceRunner
                    .Prompt("تعداد بازی دوستانه امروزت تموم شده",
                            RetryMode.NoRetry,
                            MessageType.WARNING)
                        .onClose += () => onDone?.Invoke();

                return;
            }

            ServiceResponse result = null;

            _serviceRunner.Run(_gameHelperService.RequestFriendlyMatch(userId, response => result = response))
                .onFinish = () =>
                            {
                                if (result.isHandled)
                                    return true;
                                
                                if (result.isSucceeded)
                                    Close().onClose += dialogBox => onDone?.Invoke();
                                else
                                {
                                    MessageBoxResult retry;

                                    // Known refusal codes get a warning with no retry; any other
                                    // code gets a retry-or-quit prompt. The retry and quit
                                    // handlers below are attached to whichever prompt was shown.
                                    switch (result.resultCode)
                                    {
                                        case ApiResultCode.FriendlyGameAlreadyExists:
                                            retry = _serviceRunner.Prompt("یک بازی تمام نشده با این کاربر داری", RetryMode.NoRetry, MessageType.WARNING);

                                            break;
                                        case ApiResultCode.FriendlyGameBlocked:
                                            retry = _serviceRunner.Prompt("این کاربر بازی دوستانه رو مسدود کرده", RetryMode.NoRetry, MessageType.WARNING);

                                            break;
                                        case ApiResultCode.RequestIsPending:
                                            retry = _serviceRunner.Prompt("درخواست در انتظار تایید است", RetryMode.NoRetry, MessageType.WARNING);

                                            break;
                                        default:
                                            retry = _serviceRunner.Prompt(result, RetryMode.RetryOrQuit);

                                            break;
                                    }

                                    retry.onRetry = () =>
                                    {
                                        // As in AddFriend, only a network failure retries; any
                                        // other failure restarts the application.
                                        if (result.isInternetNotReachable)
                                            RequestFriendlyGame(userId, onDone);
                                        else
                                            _applicationService.Restart();
                                    };

                                    retry.onQuit = _applicationService.Quit;
                                }

                                return true;
                            };
        }

        void ShowUserProfile(long userId, Action<UserStatsServiceOutput> onDone)
        {
            // Fetches the stats first, then opens a new profile dialog with them and passes the
            // same stats to onDone; this dialog stays open.
            GetUserProfile(userId, userProfile =>
            {
                CreateProfileDialogBox().Open(userProfile);
                onDone?.Invoke(userProfile);
            });
        }
    }
}
