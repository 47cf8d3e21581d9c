/*
 * Runs a page where the player types a new display name and submits it, paying with a free rename
 * credit or, once none remain, with coins. The apply button calls ApplyChange, which checks
 * affordability and the input, then asks for confirmation. A Yes leads either to BuyRenameAbility,
 * which buys a credit through the shop service and then continues, or straight to
 * ChangeDisplayName, which sends the name to the account service. Both network paths store the
 * response in a captured local, read it when the runner's task finishes, and offer retry, restart
 * or quit on failure. Services arrive through Zenject injection, and ResetUI refreshes the labels
 * and button on the initial open.
 */
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Presentation.HomePage.Home;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Home.ChangeDisplayName
{
    public class ChangeDisplayNameUI : Page
    {
        public Button applyButton;
        public TextMeshProUGUI applyButtonPriceText;
        public TMP_InputField displayNameInputField;
        public HomePageUI homePageUI;
        public TextMeshProUGUI remainingChangeCountText;

        private IAccountService _accountService;
        private IApplicationService _applicationService;
        private ServiceRunner _serviceRunner;
        private IShopsService _shopsService;
        private IStartupService _startupService;

        [Inject]
        public void InjectServices(ServiceRunner serviceRunner, IAccountService accountService, IApplicationService applicationService, IStartupService startupService, IShopsService shopsService)
        {
            // Each dependency is required, so a null argument fails at injection instead of later
            // inside a click handler.
            _serviceRunner = serviceRunner ?? throw new ArgumentNullException(nameof(serviceRunner));
            _accountService = accountService ?? throw new ArgumentNullException(nameof(accountService));
            _applicationService = applicationService ?? throw new ArgumentNullException(nameof(applicationService));
            _startupService = startupService ?? throw new ArgumentNullException(nameof(startupService));
            _shopsService = shopsService ?? throw new ArgumentNullException(nameof(shopsService));
        }

        private void ApplyChange()
        {
            if (_accountService == null)
            {
                throw new NullReferenceException("_accountService is null");
            }

            if (_accountService.data == null)
            {
                throw new NullReferenceException("data is null");
            }

            // The user is blocked only when no free credits remain and coins are below the
            // configured price. For example, 0 credits, 40 coins and a price of 50 shows the price
            // prompt and stops, while 40 coins with a price of 30 goes on toward the purchase
            // path.
            if (_accountService.data.renameAbilityCount == 0 && _accountService.data.coins < _startupService.gameData.settings.renameCoins)
            {
                _serviceRunner.Prompt(string.Format("دیگه امکان تغییر نام نداری. برای هر بار تغییر اسم باید {0} تا سکه بپردازی.", _startupService.gameData.settings.renameCoins), RetryMode.NoRetry, MessageType.Confirm);
                return;
            }

            if (displayNameInputField == null)
            {
                throw new NullReferenceException("displayNameInputField is null");
            }

            // Surrogate pairs are stripped before trimming, so input made only of such characters
            // or of spaces ends up empty and is ignored. A name equal to the current one is also
            // ignored.
            string text = displayNameInputField.text.StripSurrogatePairs()?.Trim();
            if (string.IsNullOrEmpty(text) || string.IsNullOrWhiteSpace(text) || text == _accountService.data.displayName)
            {
                return;
            }

            DialogBoxManager.Get<MessageBox>(null).Open("پیغام", "مطمئنی؟", MessageBoxButtonsCollection.YesNo, MessageType.Question).onClose += delegate (DialogBox dialog)
            {
                // Button2 is treated as the Yes answer of the YesNo box, and any other choice
                // cancels silently.
                if ((dialog as MessageBox).selectedButton != MessageBoxButton.Button2)
                {
                    return;
                }

                // The credit count is read again when the dialog closes, so the branch reflects
                // the account state at confirmation time.
                if (_accountService.data.renameAbilityCount == 0)
                {
                    BuyRenameAbility();
                }
                else
                {
                    ChangeDisplayName();
                }
            };
        }

        private void Awake()
        {
            applyButton.onClick.AddListener(delegate
            {
                ApplyChange();
                AudioPlayer.instance.Play("AudioClick");
            });
        }

        private void BuyRenameAbility()
        {
            // The input is validated again because the field can change while the confirmation
            // dialog is open.
            string text = displayNameInputField.text.StripSurrogatePairs()?.Trim();
            if (string.IsNullOrEmpty(text) || string.IsNullOrWhiteSpace(text) || text == _accountService.data.displayName)
            {
                return;
            }

            // The service callback fills this local and onFinish reads it afterward, so this
            // relies on the callback running before the task finishes.
            ServiceResponse serviceResponse = null;
            _serviceRunner.Run(_shopsService.BuyRenameAbility(delegate (ServiceResponse response)
            {
                serviceResponse = response;
            }), progress: false, AsyncTaskPriority.High).onFinish += delegate
            {
                // A handled response is left alone, and no further message is shown.
                if (serviceResponse.isHandled)
                {
                    return true;
                }

                if (serviceResponse.isSucceeded)
                {
                    // Once a credit is bought, the rename goes ahead, reading the input field
                    // again.
                    ChangeDisplayName();
                    return true;
                }

                MessageBoxResult messageBoxResult = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                messageBoxResult.onRetry = delegate
                {
                    // Only a connectivity failure retries the purchase; any other failure restarts
                    // the application.
                    if (serviceResponse.isInternetNotReachable)
                    {
                        BuyRenameAbility();
                    }
                    else
                    {
                        _applicationService.Restart();
                    }
                };
                messageBoxResult.onQuit += _applicationService.Quit;
                return true;
            };
        }

        private void ChangeDisplayName()
        {
            string text = displayNameInputField.text.StripSurrogatePairs()?.Trim();
            if (string.IsNullOrEmpty(text) || string.IsNullOrWhiteSpace(text) || text == _accountService.data.displayName)
            {
                return;
            }

            ServiceResponse serviceResponse = null;
            _serviceRunner.Run(_accountService.ChangeDisplayName(text, delegate (ServiceResponse response)
            {
                serviceResponse = response;
            }), progress: false, AsyncTaskPriority.High).onFinish += delegate
            {
                if (serviceResponse.isHandled)
                {
                    return true;
                }

                if (serviceResponse.isSucceeded)
                {
                    // On success the page closes first, and then the confirmation message opens.
                    Close();
                    DialogBoxManager.Get<MessageBox>(null).Open("پیغام", "نام شما تغییر کرد");
                    return true;
                }

                MessageBoxResult messageBoxResult = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                messageBoxResult.onRetry = delegate
                {
                    if (serviceResponse.isInternetNotReachable)
                    {
                        // A retry after a connectivity failure goes back through ApplyChange, so
                        // the affordability check and the confirmation dialog run again instead of
                        // repeating only the rename call.
                        ApplyChange();
                    }
                    else
                    {
                        _applicationService.Restart();
                    }
                };
                messageBoxResult.onQuit += _applicationService.Quit;
                return true;
            };
        }

        private void ResetUI()
        {
            UpdateRemainingChangeCountText();
            displayNameInputField.text = "";
            // The button is enabled when a credit remains or the coins cover the price, matching
            // the check in ApplyChange.
            applyButton.interactable = _accountService.data.renameAbilityCount > 0 || _accountService.data.coins >= _startupService.gameData.settings.renameCoins;
            // The price label shows the coin price only when no credits remain; otherwise it shows
            // 0, since a free credit will be spent.
            applyButtonPriceText.text = _accountService.data.renameAbilityCount == 0 ? _startupService.gameData.settings.renameCoins.ToString() : "0";
        }

        private void UpdateRemainingChangeCountText()
        {
            int renameAbilityCount = _accountService.data.renameAbilityCount;
            // With credits left, the text shows how many free renames remain; otherwise it repeats
            // the coin-price message used in ApplyChange.
            remainingChangeCountText.text = renameAbilityCount > 0 ? string.Format("حداکثر {0} بار امکان تغییر نام رایگان داری", renameAbilityCount) : string.Format("دیگه امکان تغییر نام نداری. برای هر بار تغییر اسم باید {0} تا سکه بپردازی.", _startupService.gameData.settings.renameCoins);
        }

        public override void OnOpen(bool initial)
        {
            // A later, non-initial open keeps the earlier input, labels and button state, so they
            // are not recomputed if coins or credits changed in between.
            if (initial)
            {
                ResetUI();
            }

            gameObject.SetActive(true);
        }

        protected override void CloseQuery()
        {
            base.CloseQuery();
        }

        protected override void OnClose()
        {
            // The page is hidden before the base close logic runs.
            gameObject.SetActive(false);
            base.OnClose();
        }
    }
}
