/*
 * Page for changing the account password, with fields for the old, new and confirmation passwords.
 * Each edit recolours the affected fields, and the apply button checks them in order before asking
 * the account service to change the password. On success it logs in again with the account email
 * and the new password, and only when that login succeeds does it close the page and invoke
 * onApply. A failure at either step shows a prompt; retry repeats the step if the internet was
 * unreachable and restarts the application otherwise.
 */
using System;
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using Sysavan.Domain;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Settings
{
    public class ChangePasswordUI : Page
    {
        public Button applyButton;
        public TMP_InputField confirmPasswordInputField;
        public TMP_InputField newPasswordInputField;
        public TMP_InputField oldPasswordInputField;
        /// <summary>
        /// Invoked only after both the password change and the follow-up login succeed.
        /// </summary>
        public Action onApply;

        private IAccountService _accountService;
        private IApplicationService _applicationService;
        private Color _defaultInputFieldColor;
        public Color invalidInputFieldColor = Color.red;
        private ServiceRunner _serviceRunner;
        public string newPassword => newPasswordInputField.text;

        public string oldPassword => oldPasswordInputField.text;

        [Inject]
        public void InjectServices(ServiceRunner serviceRunner, IAccountService accountService,
            IApplicationService applicationService)
        {
            _serviceRunner = serviceRunner;
            _accountService = accountService;
            _applicationService = applicationService;
        }

        public bool IsConfirmPasswordValid()
        {
            // This also needs a valid new password, so a confirmation that matches an invalid new
            // password, such as "abc" typed twice, still fails.
            return confirmPasswordInputField.text == newPassword && IsNewPasswordValid();
        }

        public bool IsNewPasswordValid()
        {
            // The new password must have at least six characters, must not be all whitespace, and
            // must differ from the old one. Six spaces fail, and old "secret1" with new "secret1"
            // fails.
            return newPassword.Length >= 6 && !string.IsNullOrWhiteSpace(newPassword) && newPassword != oldPassword;
        }

        public bool IsOldPasswordValid()
        {
            return oldPassword.Length >= 6 && !string.IsNullOrWhiteSpace(oldPassword);
        }

        private void Awake()
        {
            applyButton.onClick.AddListener(() =>
            {
                OnRegister();
                AudioPlayer.instance.Play("AudioClick");
            });
            oldPasswordInputField.onValueChanged.AddListener(value =>
            {
                OnPasswordValidation(oldPasswordInputField, IsOldPasswordValid());
            });
            newPasswordInputField.onValueChanged.AddListener(value =>
            {
                OnPasswordValidation(newPasswordInputField, IsNewPasswordValid());
                // The confirmation depends on the new password, so it is checked again whenever
                // the new password changes.
                OnPasswordValidation(confirmPasswordInputField, IsConfirmPasswordValid());
            });
            confirmPasswordInputField.onValueChanged.AddListener(value =>
            {
                OnPasswordValidation(confirmPasswordInputField, IsConfirmPasswordValid());
            });
            // The new password field's starting colour is used as the valid colour for all three
            // fields.
            _defaultInputFieldColor = newPasswordInputField.targetGraphic.color;
        }

        private void LoginUsingEmailCredential(string email, string password, Action onDone)
        {
            // Set by the Login callback and read in onFinish, which assumes the callback has run
            // by then.
            ServiceResponse<OAuthTokens> resultResponse = null;
            _serviceRunner.Run(_accountService.Login(email, password, response => resultResponse = response), false,
                    AsyncTaskPriority.High)
                .onFinish = () =>
            {
                if (resultResponse.isHandled)
                    return true;

                if (resultResponse.isSucceeded)
                {
                    onDone?.Invoke();
                    return true;
                }

                MessageBoxResult result = null;
                // InvalidPassword gets a credentials message; any other code goes to the generic
                // response prompt. Both offer retry or quit.
                result = resultResponse.resultCode switch
                {
                    ApiResultCode.InvalidPassword => _serviceRunner.Prompt("نام کاربری یا کلمه عبور معتبر نیست",
                        RetryMode.RetryOrQuit, MessageType.Error),
                    _ => _serviceRunner.Prompt(resultResponse, RetryMode.RetryOrQuit)
                };
                result.onRetry = () =>
                {
                    // Retry repeats the login with the same credentials only after a connectivity
                    // failure; otherwise the application restarts.
                    if (resultResponse.isInternetNotReachable)
                        LoginUsingEmailCredential(email, password, onDone);
                    else
                        _applicationService.Restart();
                };
                result.onQuit = _applicationService.Quit;
                return true;
            };
        }

        private void OnPasswordValidation(TMP_InputField inputField, bool valid)
        {
            inputField.targetGraphic.color = valid ? _defaultInputFieldColor : invalidInputFieldColor;
        }


        private void OnRegister()
        {
            // handle password validation
            if (string.IsNullOrEmpty(oldPassword))
            {
                _serviceRunner.Prompt("کلمه عبورت رو وارد کن", RetryMode.NoRetry, MessageType.Error);
                return;
            }

            // The old password is only checked for length here; whether it is correct comes back
            // in the ChangePassword response as InvalidPassword.
            if (!IsOldPasswordValid())
            {
                _serviceRunner.Prompt("کلمه عبور باید حداقل 6 حرف باشه", RetryMode.NoRetry, MessageType.Error);
                return;
            }

            if (string.IsNullOrEmpty(newPassword))
            {
                _serviceRunner.Prompt("کلمه عبورت رو وارد کن", RetryMode.NoRetry, MessageType.Error);
                return;
            }

            if (!IsNewPasswordValid())
            {
                _serviceRunner.Prompt("کلمه عبور جدیدت باید حداقل 6 حرف باشه  و با کلمه عبور قبلیت یکی نباشه", RetryMode.NoRetry, MessageType.Error);
                return;
            }

            if (!IsConfirmPasswordValid())
            {
                _serviceRunner.Prompt("تکرار کلمه عبور اشتباهه", RetryMode.NoRetry, MessageType.Error);
                return;
            }

            ServiceResponse resultResponse = null;
            _serviceRunner.Run(
                    _accountService.ChangePassword(oldPassword, newPassword, response => resultResponse = response), false,
                    AsyncTaskPriority.High)
                .onFinish = () =>
            {
                if (resultResponse.isHandled)
                    return true;

                if (resultResponse.isSucceeded)
                {
                    // The page stays open until this login succeeds; if the login fails, its own
                    // prompt handles retry or quit.
                    LoginUsingEmailCredential(_accountService.data.email, newPassword,
                        () =>
                        {
                            Close();
                            onApply?.Invoke();
                        });
                    return true;
                }

                // A wrong old password gets a specific prompt with no retry; other codes use the
                // generic prompt with retry or quit.
                var result = resultResponse.resultCode == ApiResultCode.InvalidPassword
                    ? _serviceRunner.Prompt("کلمه عبوری که وارد کردی اشتباهه", RetryMode.NoRetry, MessageType.Error)
                    : _serviceRunner.Prompt(resultResponse, RetryMode.RetryOrQuit);
                result.onRetry = () =>
                {
                    // After a connectivity failure, retry reruns OnRegister, which reads and
                    // checks the fields again before sending.
                    if (resultResponse.isInternetNotReachable)
                        OnRegister();
                    else
                        _applicationService.Restart();
                };
                result.onQuit = () =>
                {
                    _applicationService.Quit();
                };
                return true;
            };
        }

        public override void OnOpen(bool initial)
        {
            base.OnOpen(initial);
            if (initial)
            {
                gameObject.SetActive(true);
                // Clearing the fields can fire the value-changed listeners and mark the empty
                // fields invalid, so the three calls below reset them to the default colour.
                oldPasswordInputField.text = "";
                newPasswordInputField.text = "";
                confirmPasswordInputField.text = "";
                OnPasswordValidation(oldPasswordInputField, true);
                OnPasswordValidation(newPasswordInputField, true);
                OnPasswordValidation(confirmPasswordInputField, true);
            }
        }

        protected override void OnClose()
        {
            gameObject.SetActive(false);
            base.OnClose();
        }
    }
}
