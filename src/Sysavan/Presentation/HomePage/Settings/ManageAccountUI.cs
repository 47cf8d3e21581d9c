/*
 * Shows the account's email and its confirmation status, and opens sub-pages for changing the
 * email or password or registering an email. UpdateUI reads the account data from the injected
 * IAccountService. It runs in Awake and again as the onApply or onRegister callback of each
 * sub-page. Opening a sub-page hides this page's object and passes this page to the sub-page's
 * Open. A guest account gets the register page on the initial open and closes this page on later
 * opens.
 */
using Sysavan.Core;
using Sysavan.Core.Dialogs;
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
    public class ManageAccountUI : Page
    {
        #region ---- EmailConfirm ----

        public Button changeEmailButton;
        public Button confirmEmailButton;
        public Color emailConfirmedColor;
        public Color emailConfirmedOutlineColor;
        public GameObject emailConfirmWarning;
        public TextMeshProUGUI emailStatusForegroundText;
        public TextMeshProUGUI emailStatusText;
        public TextMeshProUGUI emailText;
        private IAccountService _accountService;
        private IApplicationService _applicationService;

        #endregion ---- EmailConfirm ----

        #region ---- ChangeEmail ----

        [Space]
        public ChangeEmailUI changeEmailUI;

        #endregion ---- ChangeEmail ----

        #region ---- ChangePassword ----

        public Button changePasswordButton;
        public ChangePasswordUI changePasswordUI;

        #endregion ---- ChangePassword ----

        #region ---- RegisterEmail ----

        public RegisterEmailUI registerEmailUI;

        #endregion ---- RegisterEmail ----
        private ServiceRunner _serviceRunner;


        /// <summary>
        /// Must run before Awake, because Awake calls UpdateUI, which reads _accountService.
        /// </summary>
        [Inject]
        public void InjectServices(IAccountService accountService, ServiceRunner serviceRunner,
            IApplicationService applicationService)
        {
            _accountService = accountService;
            _serviceRunner = serviceRunner;
            _applicationService = applicationService;
        }

        private void Awake()
        {
            UpdateUI();

            changeEmailButton.onClick.AddListener(OpenChangeEmailUI);
            confirmEmailButton.onClick.AddListener(() =>
            {
                ConfirmEmail();
                AudioPlayer.instance.Play("AudioClick");
            });
            changePasswordButton.onClick.AddListener(OpenChangePasswordUI);
        }

        /// <summary>
        /// Asks the account service to send a confirmation code; on success a message box tells the
        /// player to check their email, and on failure a prompt offers retry or quit.
        /// </summary>
        private void ConfirmEmail()
        {
            ServiceResponse serviceResponse = null;
            var task = _serviceRunner.Run(
                _accountService.SendEmailConfirmationCode(response => { serviceResponse = response; }));

            task.onFinish = () =>
            {
                if (serviceResponse.isHandled)
                    return true;

                if (serviceResponse.isSucceeded)
                {
                    DialogBoxManager.Get<MessageBox>().Open("پیغام",
                        "کد فعال سازی به ایمیلت ارسال شد. به ایمیلت سر بزن و با زدن روی لینک، ایمیلت رو تایید کن", 9);
                    return true;
                }

                var messageBox = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                messageBox.onRetry = () =>
                {
                    // Only an unreachable network leads to sending again; any other failure
                    // restarts the application.
                    if (serviceResponse.isInternetNotReachable)
                    {
                        ConfirmEmail();
                        return;
                    }

                    _applicationService.Restart();
                };
                messageBox.onQuit = () => { _applicationService.Quit(); };

                return true;
            };
        }

        private void OpenChangeEmailUI()
        {
            AudioPlayer.instance.Play("AudioClick");

            // This page stays hidden while the sub-page is open, and onApply is set after Open so
            // that UpdateUI refreshes the shown email once a change is applied.
            gameObject.SetActive(false);
            changeEmailUI.Open(this);
            changeEmailUI.onApply = UpdateUI;
        }

        private void OpenChangePasswordUI()
        {
            AudioPlayer.instance.Play("AudioClick");

            gameObject.SetActive(false);
            changePasswordUI.Open(this);
            changePasswordUI.onApply = UpdateUI;
        }

        private void UpdateUI()
        {
            emailText.text = _accountService.data.email;
            emailStatusText.text = _accountService.data.emailConfirmed ? "ایمیلت تایید شده" : "ایمیلت تایید نشده";

            // For a confirmed email the status texts switch to the confirmed colors and the
            // change, confirm and warning objects are hidden; nothing here shows them again.
            if (_accountService.data.emailConfirmed)
            {
                emailStatusText.color = emailConfirmedOutlineColor;
                emailStatusForegroundText.color = emailConfirmedColor;

                changeEmailButton.gameObject.SetActive(false);
                confirmEmailButton.gameObject.SetActive(false);
                emailConfirmWarning.gameObject.SetActive(false);
            }
        }


        public override void OnOpen(bool initial)
        {
            if (initial)
            {
                gameObject.SetActive(true);
                // On the first open a guest gets the register page instead of this one, and a
                // completed registration refreshes the email fields through UpdateUI.
                if (_accountService.data.isGuest)
                {
                    gameObject.SetActive(false);
                    registerEmailUI.Open(this);
                    registerEmailUI.onRegister = UpdateUI;
                }
            }
            else
            {
                // On later opens a guest closes this page rather than showing it.
                if (_accountService.data.isGuest)
                {
                    Close();
                    return;
                }

                gameObject.SetActive(true);
            }
        }

        protected override void OnClose()
        {
            gameObject.SetActive(false);
            base.OnClose();
        }
    }
}
