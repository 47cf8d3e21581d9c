/*
 * Shows another user's profile in a dialog and lets the player add them as a friend, accept,
 * reject or block a friendly-game request, or cancel. Open stores the user's data, fills the user
 * view and picks the visible buttons from a bit mask. Awake routes every button to OnButtonClick,
 * which records the choice, raises the matching click event and starts the matching service call.
 * Accept, Block and Reject close the dialog on success and raise their done event after closing,
 * while AddFriend keeps it open and only hides its own button. A failed call opens a prompt whose
 * retry repeats the call when the internet was unreachable and otherwise restarts the application.
 */
using System;
using Sysavan.Core.Dialogs;
using Sysavan.Domain.Games;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.Avatars;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Dialogs
{
    public class RequestFriendlyGameDialogBox : DialogBox
    {
        // Constants
        public const int BTN_NONE = 0x0;
        /// <summary>
        /// Each button owns one bit, so several can be combined into one mask for buttonFlags;
        /// BTN_ALL_BUTTONS works out to 0x1F (31).
        /// </summary>
        public const int BTN_ADD_FRIEND = 0x1;
        public const int BTN_ACCEPT = 0x2;
        public const int BTN_REJECT = 0x4;
        public const int BTN_BLOCK = 0x8;
        public const int BTN_CANCEL = 0x10;
        public const int BTN_ALL_BUTTONS = RequestFriendlyGameDialogBox.BTN_ADD_FRIEND | RequestFriendlyGameDialogBox.BTN_ACCEPT | RequestFriendlyGameDialogBox.BTN_REJECT | RequestFriendlyGameDialogBox.BTN_BLOCK | RequestFriendlyGameDialogBox.BTN_CANCEL;
        // Fields
        private IAccountService _accountService;
        private IApplicationService _applicationService;
        /// <summary>
        /// Backing value of buttonFlags; after a friend is added, AddFriend derives the next mask
        /// from this value.
        /// </summary>
        private int _buttonFlags;
        private IFriendHelperService _friendHelperService;
        private IGameHelperService _gameHelperService;
        private ServiceRunner _serviceRunner;
        private IStartupService _startupService;
        /// <summary>
        /// Filled by Open with the user's id, name, avatar parts, level and score.
        /// </summary>
        public UserInfoView userInfoView;

        [Header("Buttons")]
        public Button acceptButton;
        public Button addFriendButton;
        public Button blockButton;
        public Button cancelButton;
        public Button rejectButton;
        public Button requestFriendlyGameButton;

        // Properties
        public virtual int buttonFlags
        {
            get => this._buttonFlags;
            // Stores the mask, then shows each button whose bit is set and hides the rest; a
            // button that is not assigned is skipped by the null-conditional call. Example: 0x1E
            // shows accept, reject, block and cancel and hides add friend.
            set
            {
                this._buttonFlags = value;
                this.addFriendButton?.gameObject.SetActive(
                    (value & RequestFriendlyGameDialogBox.BTN_ADD_FRIEND) != 0);
                this.acceptButton?.gameObject.SetActive((value & RequestFriendlyGameDialogBox.BTN_ACCEPT) != 0);
                this.rejectButton?.gameObject.SetActive((value & RequestFriendlyGameDialogBox.BTN_REJECT) != 0);
                this.blockButton?.gameObject.SetActive((value & RequestFriendlyGameDialogBox.BTN_BLOCK) != 0);
                this.cancelButton?.gameObject.SetActive((value & RequestFriendlyGameDialogBox.BTN_CANCEL) != 0);
            }
        }
        /// <summary>
        /// Bit of the last button handled by OnButtonClick, or BTN_NONE for a sender that matches
        /// no button.
        /// </summary>
        public int selectedButton { get; protected set; }
        /// <summary>
        /// These copies of the data passed to Open are what the service calls use; Accept, Block
        /// and Reject read only userId, while AddFriend sends all of them.
        /// </summary>
        public string userAvatarPartIds { get; private set; }
        public string userDisplayName { get; private set; }
        public long userId { get; private set; }
        public int userLevel { get; private set; }
        public int userScore { get; private set; }

        // Methods
        public override void Escape()
        {
            // Escape does nothing unless cancel is in the current mask; otherwise it runs the base
            // escape handling and then takes the same path as a cancel click.
            if ((this.buttonFlags & RequestFriendlyGameDialogBox.BTN_CANCEL) != 0)
            {
                base.Escape();
                this.OnButtonClick(this.cancelButton);
            }
        }
        /// <summary>
        /// Zenject calls this with the container's instances, and every service call below reads
        /// these fields, so injection has to happen before any button is clicked.
        /// </summary>
        [Inject]
        public void InjectServices(ServiceRunner serviceRunner, IAccountService accountService,
            IGameHelperService gameHelperService, IFriendHelperService friendHelperService,
            IStartupService startupService, IApplicationService applicationService)
        {
            this._serviceRunner = serviceRunner;
            this._accountService = accountService;
            this._gameHelperService = gameHelperService;
            this._friendHelperService = friendHelperService;
            this._startupService = startupService;
            this._applicationService = applicationService;
        }
        public RequestFriendlyGameDialogBox Open(long userId, string displayName, string avatarPartIds, int level,
            int score)
        {
            this.title = "بازی دوستانه";
            this.userId = userId;
            this.userDisplayName = displayName;
            this.userLevel = level;
            this.userScore = score;
            this.userAvatarPartIds = avatarPartIds;
            this.userInfoView.Set(userId, displayName, avatarPartIds, default, level, score);
            // A user already in the friend list gets every button except add friend (0x1E); anyone
            // else gets all five (0x1F). The mask is applied before opening, so the dialog appears
            // with the right buttons.
            this.SetButtons(this._friendHelperService.IsFriend(userId)
                ? RequestFriendlyGameDialogBox.BTN_ACCEPT | RequestFriendlyGameDialogBox.BTN_REJECT |
                  RequestFriendlyGameDialogBox.BTN_BLOCK | RequestFriendlyGameDialogBox.BTN_CANCEL
                : RequestFriendlyGameDialogBox.BTN_ALL_BUTTONS);
            // Resolves to the inherited parameterless Open; returning this lets callers chain
            // event subscriptions.
            this.Open();
            return this;
        }
        public RequestFriendlyGameDialogBox SetButtons(int buttonFlags)
        {
            this.buttonFlags = buttonFlags;
            return this;
        }

        // Events
        public event Action onAcceptButtonClick;
        public event Action<Game> onAcceptDone;
        public event Action onAddFriendButtonClick;
        public event Action onAddFriendDone;
        public event Action onBlockButtonClick;
        public event Action onBlockDone;
        public event Action onCancel;
        public event Action onRejectButtonClick;
        public event Action onRejectDone;
        /// <summary>
        /// Each listener passes its own button to OnButtonClick, which identifies the action by
        /// comparing references.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            this.addFriendButton?.onClick.AddListener(() => this.OnButtonClick(this.addFriendButton));
            this.acceptButton?.onClick.AddListener(() => this.OnButtonClick(this.acceptButton));
            this.rejectButton?.onClick.AddListener(() => this.OnButtonClick(this.rejectButton));
            this.blockButton?.onClick.AddListener(() => this.OnButtonClick(this.blockButton));
            this.cancelButton?.onClick.AddListener(() => this.OnButtonClick(this.cancelButton));
        }
        /// <summary>
        /// Each branch records selectedButton, raises the click event, then starts the action with
        /// the matching done event. The done delegate is captured as it stands at click time, so
        /// handlers added later are not invoked for that call.
        /// </summary>
        protected virtual void OnButtonClick(Button sender)
        {
            AudioPlayer.instance.Play("AudioClick");
            if (sender == this.addFriendButton)
            {
                this.selectedButton = RequestFriendlyGameDialogBox.BTN_ADD_FRIEND;
                this.onAddFriendButtonClick?.Invoke();
                this.AddFriend(this.onAddFriendDone);
            }
            else if (sender == this.acceptButton)
            {
                this.selectedButton = RequestFriendlyGameDialogBox.BTN_ACCEPT;
                this.onAcceptButtonClick?.Invoke();
                this.Accept(this.onAcceptDone);
            }
            else if (sender == this.rejectButton)
            {
                this.selectedButton = RequestFriendlyGameDialogBox.BTN_REJECT;
                this.onRejectButtonClick?.Invoke();
                this.Reject(this.onRejectDone);
            }
            else if (sender == this.blockButton)
            {
                this.selectedButton = RequestFriendlyGameDialogBox.BTN_BLOCK;
                this.onBlockButtonClick?.Invoke();
                this.Block(this.onBlockDone);
            }
            else if (sender == this.cancelButton)
            {
                this.selectedButton = RequestFriendlyGameDialogBox.BTN_CANCEL;
                this.onCancel?.Invoke();
                // Cancel makes no service call and only closes.
                this.Close();
            }
            else
                this.selectedButton = RequestFriendlyGameDialogBox.BTN_NONE;
        }
        /// <summary>
        /// Creates a friendly match with the user at high priority. The response callback stores
        /// the result in serviceResponse, and onFinish then inspects it. A handled response stops
        /// there. A success closes the dialog and hands the created Game to onDone. Any other
        /// result opens a retry-or-quit prompt.
        /// </summary>
        private void Accept(Action<Game> onDone)
        {
            ServiceResponse<Game> serviceResponse = null;
            this._serviceRunner.Run(this._gameHelperService
                .CreateFriendlyMatch(this.userId, response => serviceResponse = response), priority: AsyncTaskPriority.High)
                .onFinish = () =>
                {
                    if (serviceResponse.isHandled)
                        return true;
                    if (serviceResponse.isSucceeded)
                    {
                        // Subscribing to onClose on the object returned by Close defers onDone
                        // until the dialog has finished closing.
                        this.Close().onClose += dialogBox => onDone.Invoke(serviceResponse.output);
                        return true;
                    }
                    var messageBoxResult = this._serviceRunner
                        .Prompt(serviceResponse, RetryMode.RetryOrQuit);
                    messageBoxResult.onRetry = () =>
                    {
                        // Retry re-enters Accept with the same onDone only when the internet was
                        // unreachable; any other failure restarts the application instead.
                        if (serviceResponse.isInternetNotReachable)
                            this.Accept(onDone);
                        else
                            this._applicationService.Restart();
                    };
                    // Quit in the prompt exits through the application service.
                    messageBoxResult.onQuit = () => this._applicationService.Quit();
                    return true;
                };
        }
        /// <summary>
        /// Three guards run before any request. If the user is the signed-in account, nothing
        /// happens. If the user is already a friend, or the friend list holds 50 or more entries, a
        /// warning prompt is shown. None of these paths raises onDone.
        /// </summary>
        private void AddFriend(Action onDone)
        {
            if (this._accountService.userId == this.userId)
                return;
            if (this._friendHelperService.IsFriend(this.userId))
            {
                this._serviceRunner.Prompt("این کاربر در لیست دوستات هست", RetryMode.NoRetry, MessageType.Warning);
                return;
            }
            if (this._friendHelperService.friendCount >= 50)
            {
                this._serviceRunner.Prompt("بیشتر از این نمیتونی به لیست دوستات اضافه کنی", RetryMode.NoRetry, MessageType.Warning);
                return;
            }
            // The request sends every user value stored by Open, and the callback keeps the
            // response for onFinish.
            ServiceResponse<Services.Models.Startup.GameData.FriendServiceModel> serviceResponse = null;
            this._serviceRunner
                .Run(this._accountService.AddFriend(this.userId, this.userDisplayName, this.userLevel, this.userScore, this.userAvatarPartIds,
                    response => serviceResponse = response), priority: AsyncTaskPriority.High).
                onFinish = () =>
                {
                    if (serviceResponse.isHandled)
                        return true;
                    if (serviceResponse.isSucceeded)
                    {
                        // On success the dialog stays open. onDone runs first, then the add-friend
                        // bit is subtracted from the mask; for example, 0x1F becomes 0x1E, which
                        // hides that button.
                        onDone?.Invoke();
                        this.SetButtons(this.buttonFlags - RequestFriendlyGameDialogBox.BTN_ADD_FRIEND);
                        return true;
                    }
                    var messageBoxResult = this._serviceRunner
                        .Prompt(serviceResponse, RetryMode.RetryOrQuit);
                    messageBoxResult.onRetry = () =>
                    {
                        // As in Accept, only an unreachable internet repeats the request; other
                        // failures restart the application.
                        if (serviceResponse.isInternetNotReachable)
                            this.AddFriend(onDone);
                        else
                            this._applicationService.Restart();
                    };
                    messageBoxResult.onQuit = this._applicationService.Quit;
                    return true;
                };
        }
        /// <summary>
        /// Same flow as Accept but calling BlockFriendlyMatch. The response carries no output, and
        /// onDone is null-checked before it runs after the close.
        /// </summary>
        private void Block(Action onDone)
        {
            ServiceResponse serviceResponse = null;
            _ = this._serviceRunner
                .Run(this._gameHelperService.BlockFriendlyMatch(this.userId, response => serviceResponse = response), priority: AsyncTaskPriority.High)
                .onFinish = () =>
                {
                    if (serviceResponse.isHandled)
                        return true;
                    if (serviceResponse.isSucceeded)
                    {
                        this.Close().onClose += dialogBox => onDone?.Invoke();
                        return true;
                    }
                    var messageBoxResult = this._serviceRunner
                        .Prompt(serviceResponse, RetryMode.RetryOrQuit);
                    messageBoxResult.onRetry = () =>
                    {
                        // The retry re-enters Block with the same onDone.
                        if (serviceResponse.isInternetNotReachable)
                            this.Block(onDone);
                        else
                            this._applicationService.Restart();
                    };
                    messageBoxResult.onQuit = this._applicationService.Quit;
                    return true;
                };
        }
        /// <summary>
        /// Same flow as Block, calling RejectFriendlyMatch; a success closes the dialog and then
        /// raises onDone.
        /// </summary>
        private void Reject(Action onDone)
        {
            ServiceResponse serviceResponse = null;
            _ = this._serviceRunner
                .Run(this._gameHelperService.RejectFriendlyMatch(this.userId, response => serviceResponse = response), priority: AsyncTaskPriority.High)
                .onFinish = () =>
                {
                    if (serviceResponse.isHandled)
                        return true;
                    if (serviceResponse.isSucceeded)
                    {
                        this.Close().onClose += dialogBox => onDone?.Invoke();
                        return true;
                    }
                    var messageBoxResult = this._serviceRunner
                        .Prompt(serviceResponse, RetryMode.RetryOrQuit);
                    messageBoxResult.onRetry = () =>
                    {
                        // The retry re-enters Reject with the same onDone; any failure other than
                        // an unreachable internet restarts the application.
                        if (serviceResponse.isInternetNotReachable)
                            this.Reject(onDone);
                        else this._applicationService.Restart();
                    };
                    messageBoxResult.onQuit = this._applicationService.Quit;
                    return true;
                };
        }
    }
}
