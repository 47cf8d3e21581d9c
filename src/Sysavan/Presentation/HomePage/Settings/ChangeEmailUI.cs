/*
 * Page for changing the account email. EmailValidator recolours the input field on each edit, and
 * the apply button checks the text locally before asking the account service, through
 * ServiceRunner at high priority, to change it. On success the access token is invalidated, and
 * once the user closes the confirmation the application restarts so they sign in with the new
 * address. A failure shows a prompt whose retry reruns the whole apply if the internet was
 * unreachable and restarts the app otherwise.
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
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Settings
{
    public class ChangeEmailUI : Page
    {
        public Button applyButton;
        public TMP_InputField emailInputField;
        public Action onApply;

        private IAccountService _accountService;
        private IApplicationService _applicationService;
        private Color _defaultInputFieldColor;
        public Color invalidInputFieldColor = Color.red;

        private ServiceRunner _serviceRunner;
        private IUserTokenService _userTokenService;

        public string email => emailInputField.text;

        [Inject]
        public void InjectServices(ServiceRunner serviceRunner, IAccountService accountService,
            IApplicationService applicationService, IUserTokenService userTokenService)
        {
            _serviceRunner = serviceRunner;
            _accountService = accountService;
            _applicationService = applicationService;
            _userTokenService = userTokenService;
        }

        public bool IsEmailValid()
        {
            return EmailValidator.Verifies(email);
        }

        private void Awake()
        {
            applyButton.onClick.AddListener(() =>
            {
                OnApply();
                AudioPlayer.instance.Play("AudioClick");
            });
            emailInputField.onValueChanged.AddListener(value => { OnEmailValidation(emailInputField, value); });
            // The field's colour at Awake is kept as the valid colour that OnEmailValidation
            // restores.
            _defaultInputFieldColor = emailInputField.targetGraphic.color;
        }

        private void OnApply()
        {
            // Checks run in order: empty, then unchanged from the current account email, then
            // format. Each check stops at the first failing case with its own error prompt.
            if (string.IsNullOrEmpty(email))
            {
                _serviceRunner.Prompt("لطفا ایمیلت رو وارد کن", RetryMode.NoRetry, MessageType.Error);
                return;
            }

            if (email == _accountService.data.email)
            {
                _serviceRunner.Prompt("ایمیل جدیدی وارد کن", RetryMode.NoRetry, MessageType.Error);
                return;
            }

            if (!IsEmailValid())
            {
                _serviceRunner.Prompt("ایمیلت رو درست وارد کن", RetryMode.NoRetry, MessageType.Error);
                return;
            }

            // Filled by the callback passed to ChangeEmail and read in onFinish, which assumes the
            // callback has run by then.
            ServiceResponse resultResponse = null;
            _serviceRunner.Run(_accountService.ChangeEmail(email, response => resultResponse = response), false,
                    AsyncTaskPriority.High)
                .onFinish =
                () =>
                {
                    if (resultResponse.isHandled)
                        return true;

                    if (resultResponse.isSucceeded)
                    {
                        // The token is invalidated before the restart that the prompt's onClose
                        // triggers.
                        _userTokenService.InvalidateAccessToken();
                        _serviceRunner.Prompt("ایمیلت عوض شد. حالا باید با ایمیل جدید وارد بازی بشی.", RetryMode.NoRetry,
                            MessageType.Message).onClose = () => { _applicationService.Restart(); };
                        return true;
                    }

                    // An EmailAlreadyTaken code gets its own message; any other failure code goes
                    // to the generic response prompt.
                    var result = resultResponse.resultCode == ApiResultCode.EmailAlreadyTaken
                        ? _serviceRunner.Prompt("این ایمیل قبلا توسط کابر دیگه‌ای ثبت شده", RetryMode.NoRetry,
                            MessageType.Error)
                        : _serviceRunner.Prompt(resultResponse, RetryMode.NoRetry);
                    result.onRetry = () =>
                    {
                        // Retrying resends only when the failure was connectivity; other failures
                        // restart the application instead.
                        if (resultResponse.isInternetNotReachable)
                            OnApply();
                        else
                            _applicationService.Restart();
                    };
                    result.onQuit = _applicationService.Quit;
                    return true;
                };
        }

        private void OnEmailValidation(TMP_InputField inputField, string value)
        {
            // Validity is read from the field's full text through IsEmailValid.
            inputField.targetGraphic.color = IsEmailValid() ? _defaultInputFieldColor : invalidInputFieldColor;
        }

        public override void OnOpen(bool initial)
        {
            base.OnOpen(initial);
            if (initial)
                gameObject.SetActive(true);
        }

        protected override void OnClose()
        {
            gameObject.SetActive(false);
            base.OnClose();
        }
    }
}
