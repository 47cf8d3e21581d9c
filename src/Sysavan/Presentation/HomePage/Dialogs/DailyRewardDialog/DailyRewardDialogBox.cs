/*
 * Daily reward dialog. Open fills one DailyRewardView per slot from the rewards service and
 * highlights today's slot, and the claim button sends the claim request through the ServiceRunner.
 * On success, the reward is added to the local account data and the dialog closes. On failure, a
 * prompt is shown: its retry either re-sends the claim or restarts the application, and its quit
 * exits.
 */
using System.Linq;
using Sysavan.Core.Dialogs;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Dialogs.DailyRewardDialog
{
    public class DailyRewardDialogBox : DialogBox
    {
        public const int BTN_ALL_BUTTONS = 1;
        public const int BTN_CLAIM = 1 << 0;
        public const int BTN_NONE = 0;
        public Button claimButton;

        public DailyRewardView[] dailyRewardViews;
        public TMPro.TextMeshProUGUI description;
        public int selectedButton { get; protected set; }

        private IAccountService _accountService;

        private IApplicationService _applicationService;
        private IDailyRewardsService _dailyRewardsService;
        private ServiceRunner _serviceRunner;

        /// <summary>
        /// Has no body, so an escape request does nothing here.
        /// </summary>
        public override void Escape()
        {
            //empty
        }

        [Inject]
        public void InjectServices(ServiceRunner serviceRunner, IAccountService accountService,
            IDailyRewardsService dailyRewardService, IApplicationService applicationService)
        {
            _serviceRunner = serviceRunner;
            _accountService = accountService;
            _dailyRewardsService = dailyRewardService;
            _applicationService = applicationService;
        }

        public override DialogBox Open()
        {
            var rewards = _dailyRewardsService.rewards.ToArray();

            // Views are paired with rewards by index, so the service must return at least as many
            // rewards as there are views. Day is 1-based, so on day 3 the view at index 2 is
            // highlighted.
            for (var i = 0; i < dailyRewardViews.Length; i++) {
                dailyRewardViews[i].Set(rewards[i], _dailyRewardsService.day.Value - 1 == i);
            }

            title = "جایزه روزانه";

            return base.Open();
        }

        protected override void Awake()
        {
            base.Awake();

            if (claimButton) {
                claimButton.onClick.AddListener(() => OnButtonClick(claimButton));
            }
        }

        protected virtual void OnButtonClick(Button sender)
        {
            AudioPlayer.instance.Play("AudioClick");

            // Any sender other than claimButton records BTN_NONE and does nothing more.
            if (ReferenceEquals(sender, claimButton)) {
                selectedButton = BTN_CLAIM;
                Claim();
            } else {
                selectedButton = BTN_NONE;
            }
        }

        private void Claim()
        {
            // This is filled by the callback handed to Claim and read in onFinish, which relies on
            // the callback having run by then.
            ServiceResponse result = null;
            // Runs at high priority, and every branch of onFinish returns true.
            _serviceRunner.Run(_dailyRewardsService.Claim(response => result = response), false,
                AsyncTaskPriority.High).onFinish = () => {
                // Responses marked as handled end here, with no data update and no prompt.
                if (result.isHandled) {
                    return true;
                }

                if (result.isSucceeded) {
                    var reward = _dailyRewardsService.GetCurrentDailyReward();

                    // Either amount may be null, and only the ones present are added to the
                    // account's local totals.
                    if (reward.coins != null) {
                        _accountService.data.coins += reward.coins.Value;
                    }

                    if (reward.energies != null) {
                        _accountService.data.energies += reward.energies.Value;
                    }

                    Close();

                    return true;
                }

                MessageBoxResult promptResult;

                switch (result.resultCode) {
                    case ApiResultCode.AlreadyDone:
                        promptResult = _serviceRunner.Prompt("زمان دریافت جایزه تموم شد",
                            RetryMode.NoRetry, MessageType.Info);
                        break;
                    default:
                        promptResult = _serviceRunner.Prompt(result, RetryMode.RetryOrQuit);
                        break;
                }

                // A retry re-sends the claim only when the failure was lost connectivity. Any
                // other failure restarts the application.
                promptResult.onRetry = () => {
                    if (result.isInternetNotReachable) {
                        Claim();
                    } else {
                        _applicationService.Restart();
                    }
                };
                promptResult.onQuit = _applicationService.Quit;
                return true;
            };
        }
    }
}
