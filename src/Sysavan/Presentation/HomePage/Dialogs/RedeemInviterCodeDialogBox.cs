/*
 * Lets a player enter an inviter code and redeem it for the coin reward set in the startup game
 * data. Open fills both texts with that reward before showing the dialog. The redeem button, the
 * cancel button and Escape all pass through OnButtonClick, which records selectedButton. Redeeming
 * checks the input and sends it through IAccountService via ServiceRunner. On success it shows a
 * congratulation MessageBox, then closes this dialog, and only after that raises
 * onRedeemedInviterCode; known failure codes get fixed messages.
 */
using System;
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Dialogs
{
    public class RedeemInviterCodeDialogBox : DialogBox
    {
        /// <summary>
        /// BTN_REDEEM (1) | BTN_CANCEL (2) = 3.
        /// </summary>
        public const int BTN_ALL_BUTTONS = 0x3;
        public const int BTN_CANCEL = 0x2;
        public const int BTN_NONE = 0;
        public const int BTN_REDEEM = 0x1;

        public Button cancelButton;
        public TextMeshProUGUI Description;
        public TMP_InputField inviterCodeInputField;
        public TextMeshProUGUI Message;
        public Button RedeemButton;
        IAccountService _accountService;
        IApplicationService _applicationService;
        ServiceRunner _serviceRunner;
        IStartupService _startupService;

        /// <summary>
        /// BTN_ constant of the last click handled by OnButtonClick.
        /// </summary>
        public int selectedButton { get; protected set; }

        public event Action onRedeemedInviterCode;

        /// <summary>
        /// Escape always acts as a cancel click, which plays the click sound and closes the dialog.
        /// </summary>
        public override void Escape()
        {
            base.Escape();
            OnButtonClick(cancelButton);
        }
        [Inject]
        public void InjectServices
        (
            ServiceRunner serviceRunner,
            IAccountService accountService,
            IStartupService startupService,
            IApplicationService applicationService
        )
        {
            _serviceRunner = serviceRunner;
            _accountService = accountService;
            _startupService = startupService;
            _applicationService = applicationService;
        }
        public override DialogBox Open()
        {
            // inviteCoinsReward is read from IStartupService on each open, so the startup game
            // data must be available before Open.
            Message.text = $"اگر از طرف دوستات به بازی دعوت شدی کد دعوت رو وارد کن تا {(_startupService.gameData.settings.inviteCoinsReward)} سکه بگیری";
            Description.text = $"راستی یادت نره تو هم می\u200Cتونی دوستات رو به بازی دعوت کنی تا {(_startupService.gameData.settings.inviteCoinsReward)} سکه جایزه بگیری.";
            return base.Open();
        }

        protected override void Awake()
        {
            base.Awake();

            RedeemButton?.onClick.AddListener(() => OnButtonClick(RedeemButton));
            cancelButton?.onClick.AddListener(() => OnButtonClick(cancelButton));
        }
        
        /// <summary>
        /// Unknown senders set BTN_NONE and do nothing else.
        /// </summary>
        protected virtual void OnButtonClick(Button sender)
        {
            AudioPlayer.instance.Play("AudioClick");
            
            if (sender == RedeemButton)
            {
                selectedButton = BTN_REDEEM;
                RedeemInviterCode();
            }
            else if (sender == cancelButton)
            {
                selectedButton = BTN_CANCEL;
                Close();
            }
            else
            {
                selectedButton = BTN_NONE;
            }
        }
        void RedeemInviterCode()
        {
            // Reads the field at call time, so a retry resends the current text.
            var inviterCode = inviterCodeInputField.text.StripSurrogatePairs();

            // Blank input, including text that is only whitespace after stripping, shows an info
            // prompt and sends no request.
            if (string.IsNullOrEmpty(inviterCode) || string.IsNullOrWhiteSpace(inviterCode))
            {
                _serviceRunner.Prompt("کد دعوت را وارد کن", RetryMode.NoRetry, MessageType.Info);
                return;
            }

            ServiceResponse response = null;

            _serviceRunner.Run(_accountService.RedeemInviterCode(inviterCode, _response => response = _response)).onFinish = () =>
            {
                // A response the runner has already handled ends here and leaves the dialog open.
                if (response.isHandled)
                {
                    return true;
                }

                if (response.isSucceeded)
                {
                    var messageBox = DialogBoxManager.Get<MessageBox>();
                    // Closes are chained: the congratulation box closes, then this dialog closes,
                    // and only when that close completes is onRedeemedInviterCode raised.
                    // Listeners therefore run after both dialogs are gone.
                    void onMessageBoxClose(DialogBox closedMessageBox)
                    {
                        void onClose(DialogBox dialogBox)
                        {
                            onRedeemedInviterCode?.Invoke();
                        }

                        Close().onClose += onClose;
                    }

                    messageBox.Open("تبریک!",$"تبریک! {(_startupService.gameData.settings.inviteCoinsReward)} سکه جایزه گرفتی").onClose += onMessageBoxClose;

                    return true;
                }

                MessageBoxResult promptResult = null;

                // NotFound and PermissionNotAllowed get fixed info messages without retry; any
                // other code shows the generic retry-or-quit prompt for the response.
                switch (response.resultCode)
                {
                    case ApiResultCode.NotFound:
                        promptResult = _serviceRunner.Prompt("کد دعوت نامعتبره", RetryMode.NoRetry, MessageType.Info);
                        break;
                    case ApiResultCode.PermissionNotAllowed:
                        promptResult = _serviceRunner.Prompt("استفاده از این کد دعوت ممکن نیست", RetryMode.NoRetry, MessageType.Info);
                        break;
                    default:
                        promptResult = _serviceRunner.Prompt(response, RetryMode.RetryOrQuit);
                        break;
                }
                // These handlers are attached to whichever prompt was shown. Retry resends only
                // after an unreachable connection and otherwise restarts the application.
                promptResult.onRetry = () =>
                {
                    if (response.isInternetNotReachable)
                    {
                        RedeemInviterCode();
                    }
                    else
                    {
                        _applicationService.Restart();
                    }
                };
                promptResult.onQuit = _applicationService.Quit;
                return true;
            };
        }
    }
}
