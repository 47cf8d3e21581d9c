/*
 * Turns the current account into an email-and-password account. While the user types, each input
 * field is recoloured by its validity check. The register button runs OnRegister, which repeats
 * those checks in a fixed order and then asks the account service to store the credentials. On
 * success it records the email locally, clears the guest flag and logs in with the new
 * credentials. Only after that login succeeds does the page close and raise onRegister. The
 * services must be injected through InjectServices before any click is handled.
 */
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
    public class RegisterEmailUI : Page
    {
        /// <summary>
        /// This tint goes on a field's target graphic while its text fails validation. The valid
        /// colour is captured in Awake.
        /// </summary>
        public Color invalidInputFieldColor = Color.red;

        public TMP_InputField confirmPasswordInputField;

        public TMP_InputField emailInputField;

        /// <summary>
        /// Raised only after both the credential update and the follow-up login succeed, once the
        /// page has closed.
        /// </summary>
        public System.Action onRegister;

        public TMP_InputField passwordInputField;

        public Button registerButton;

        private IAccountService _accountService;

        private IApplicationService _applicationService;

        private Color _defaultInputFieldColor;

        private ServiceRunner _serviceRunner;

        /// <summary>
        /// The email and password are read straight from the fields, so they always reflect the
        /// current text.
        /// </summary>
        public string email => this.emailInputField.text;

        public string password => this.passwordInputField.text;

        [Inject]
        public void InjectServices(IAccountService accountService, ServiceRunner serviceRunner,
            IApplicationService applicationService)
        {
            this._accountService = accountService;
            this._serviceRunner = serviceRunner;
            this._applicationService = applicationService;
        }

        /// <summary>
        /// This compares the raw text, so two empty fields count as a match. OnRegister checks the
        /// password for emptiness before this check.
        /// </summary>
        public bool IsConfirmPasswordValid()
        {
            return this.confirmPasswordInputField.text == this.password;
        }

        public bool IsEmailValid()
        {
            return EmailValidator.Verifies(this.email);
        }

        public bool IsPasswordValid()
        {
            // Needs at least six characters and at least one non-whitespace character. For
            // example, six spaces pass the length test but fail the whitespace test.
            return this.password.Length >= 6 && !string.IsNullOrWhiteSpace(this.password);
        }

        private void Awake()
        {
            this.registerButton.onClick.AddListener(() =>
            {
                this.OnRegister();
                AudioPlayer.instance.Play("AudioClick");
            });
            // Each field is checked again on every change, so its colour follows the current text
            // rather than the last submit.
            this.emailInputField.onValueChanged.AddListener((value) =>
                this.OnEmailValidation(this.emailInputField, value));
            this.passwordInputField.onValueChanged.AddListener((value) =>
                this.OnPasswordValidation(this.passwordInputField, value));
            this.confirmPasswordInputField.onValueChanged.AddListener((value) =>
                this.OnConfirmPasswordValidation(this.confirmPasswordInputField, value));
            // The email field's starting colour becomes the valid colour for all three fields.
            this._defaultInputFieldColor = this.emailInputField.targetGraphic.color;
        }

        /// <summary>
        /// Logs in with the given credentials and calls onDone only on success. The response
        /// callback stores its result in a captured local, and onFinish reads that local.
        /// </summary>
        private void LoginUsingEmailCredential(string email, string password, System.Action onDone)
        {
            ServiceResponse<Domain.OAuthTokens> serviceResponse = null;
            var task = this._serviceRunner.Run(
                this._accountService.Login(email, password, response => serviceResponse = response));
            task.onFinish = () =>
            {
                // A response already flagged as handled gets no prompt or callback here.
                if (serviceResponse.isHandled)
                {
                    return true;
                }

                if (serviceResponse.isSucceeded)
                {
                    onDone?.Invoke();
                }
                else
                {
                    MessageBoxResult messageBoxResult = null;
                    switch (serviceResponse.resultCode)
                    {
                        // A wrong password gets its own warning. Every other result code uses the
                        // runner's generic prompt for the response.
                        case ApiResultCode.InvalidPassword:
                            messageBoxResult = this._serviceRunner.Prompt("نام کاربری یا کلمه عبور معتبر نیست",
                                RetryMode.RetryOrQuit,
                                MessageType.Warning);
                            break;
                        default:
                            messageBoxResult = this._serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                            break;
                    }

                    // Retry repeats the login only when the internet was unreachable. Any other
                    // failure restarts the application instead.
                    messageBoxResult.onRetry = () =>
                    {
                        if (serviceResponse.isInternetNotReachable)
                        {
                            this.LoginUsingEmailCredential(email, password, onDone);
                        }
                        else
                        {
                            this._applicationService.Restart();
                        }
                    };
                    messageBoxResult.onQuit = this._applicationService.Quit;
                }

                return true;
            };
        }

        private void OnConfirmPasswordValidation(TMP_InputField inputField, string value)
        {
            inputField.targetGraphic.color =
                this.IsConfirmPasswordValid() ? this._defaultInputFieldColor : this.invalidInputFieldColor;
        }

        private void OnEmailValidation(TMP_InputField inputField, string value)
        {
            inputField.targetGraphic.color =
                this.IsEmailValid() ? this._defaultInputFieldColor : this.invalidInputFieldColor;
        }

        private void OnPasswordValidation(TMP_InputField inputField, string value)
        {
            inputField.targetGraphic.color =
                this.IsPasswordValid() ? this._defaultInputFieldColor : this.invalidInputFieldColor;
        }

        /// <summary>
        /// The checks run in order and stop at the first failure: empty email, malformed email,
        /// empty password, short password, then mismatched confirmation. The user sees one warning
        /// at a time, and nothing is sent until all checks pass.
        /// </summary>
        private void OnRegister()
        {
            if (string.IsNullOrEmpty(this.email))
            {
                this._serviceRunner.Prompt("لطفا ایمیلت رو وارد کن",
                    RetryMode.NoRetry,
                    MessageType.Warning);
                return;
            }

            if (!this.IsEmailValid())
            {
                this._serviceRunner.Prompt("ایمیلت رو درست وارد کن",
                    RetryMode.NoRetry,
                    MessageType.Warning);
                return;
            }

            if (string.IsNullOrEmpty(this.password))
            {
                this._serviceRunner.Prompt("کلمه عبورت رو وارد کن",
                    RetryMode.NoRetry,
                    MessageType.Warning);
                return;
            }

            if (!this.IsPasswordValid())
            {
                this._serviceRunner.Prompt("کلمه عبور باید حداقل 6 حرف باشه",
                    RetryMode.NoRetry,
                    MessageType.Warning);
                return;
            }

            if (!this.IsConfirmPasswordValid())
            {
                this._serviceRunner.Prompt("تکرار کلمه عبور اشتباهه",
                    RetryMode.NoRetry,
                    MessageType.Warning);
                return;
            }

            // This uses the same pattern as the login: the callback fills serviceResponse, and
            // onFinish reads it.
            ServiceResponse serviceResponse = null;
            var task = this._serviceRunner.Run(
                this._accountService.SetEmailAndPassword(email, password, response => serviceResponse = response));
            task.onFinish = () =>
            {
                if (serviceResponse.isHandled)
                {
                    return true;
                }

                if (serviceResponse.isSucceeded)
                {
                    // Local account data is updated before the login starts, so the new email and
                    // the cleared guest flag stay even if that login fails.
                    this._accountService.data.email = this.email;
                    this._accountService.data.isGuest = false;
                    // Closing the page and raising onRegister wait for the login's success
                    // callback, not for the credential update alone.
                    this.LoginUsingEmailCredential(this.email, this.password, () =>
                    {
                        this.Close();
                        this.onRegister?.Invoke();
                    });
                }
                else
                {
                    MessageBoxResult messageBoxResult = null;
                    switch (serviceResponse.resultCode)
                    {
                        // An email already in use gets a specific warning. Other failures use the
                        // generic prompt.
                        case ApiResultCode.EmailAlreadyTaken:
                            messageBoxResult = this._serviceRunner.Prompt("این ایمیل قبلا توسط کابر دیگه\u200Cای ثبت شده",
                                RetryMode.NoRetry,
                                MessageType.Warning);
                            break;
                        default:
                            messageBoxResult = this._serviceRunner.Prompt(serviceResponse, RetryMode.NoRetry);
                            break;
                    }

                    // When the internet was unreachable, retry reruns the whole of OnRegister,
                    // validation included. Otherwise it restarts the application.
                    messageBoxResult.onRetry = () =>
                    {
                        if (serviceResponse.isInternetNotReachable)
                        {
                            this.OnRegister();
                        }
                        else
                        {
                            this._applicationService.Restart();
                        }
                    };
                    messageBoxResult.onQuit = this._applicationService.Quit;
                }

                return true;
            };
        }

        /// <summary>
        /// The base handling runs first, and the object is activated only on the first opening.
        /// </summary>
        public override void OnOpen(bool initial)
        {
            base.OnOpen(initial);
            if (initial)
            {
                this.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// The object is deactivated before the base close logic runs.
        /// </summary>
        protected override void OnClose()
        {
            this.gameObject.SetActive(false);
            base.OnClose();
        }
    }
}
