/*
 * Page for the account's chat, friendly-game request and notification settings. Start sets the two
 * slider buttons and the dropdown from the account data, then subscribes. After that, each change
 * plays a feedback clip and sends the new value to the account service at once through
 * ServiceRunner. The three send methods share one pattern: handled or successful responses end
 * quietly. Any other failure shows a prompt with retry or quit, where retry resends the same value
 * after a connectivity failure and restarts the application otherwise.
 */
using Sysavan.Core.Dialogs;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Core;
using Zenject;
using TMPro;

namespace Sysavan.Presentation.HomePage.Settings
{
    public class ChatSettingsUI : Page
    {
        public SliderButton chatStateSliderButton;
        /// <summary>
        /// Option indices are cast directly to FriendlyGameRequest, so the option order must match
        /// that enum's values.
        /// </summary>
        public TMP_Dropdown friendlyGameStateSliderDropDown;
        public SliderButton notificationStateSliderButton;

        private IAccountService _accountService;
        private IApplicationService _applicationService;

        private ServiceRunner _serviceRunner;

        [Inject]
        public void InjectServices(ServiceRunner serviceRunner, IAccountService accountService,
            IApplicationService applicationService)
        {
            _serviceRunner = serviceRunner;
            _accountService = accountService;
            _applicationService = applicationService;
        }

        private void ChatStateSliderButton_onValueChanged(bool value)
        {
            // Set by the EnableChat callback and read in onFinish, which assumes the callback has
            // run by then.
            ServiceResponse resultResponse = null;
            _serviceRunner.Run(_accountService.EnableChat(value, response => resultResponse = response), false,
                    AsyncTaskPriority.High)
                .onFinish = () =>
            {
                if (resultResponse.isHandled)
                    return true;

                // A successful response needs no message.
                if (resultResponse.isSucceeded)
                    return true;

                var result = _serviceRunner.Prompt(resultResponse, RetryMode.RetryOrQuit);
                result.onRetry = () =>
                {
                    // Retry calls this method again with the captured value, so the request is
                    // rebuilt and sent again from scratch.
                    if (resultResponse.isInternetNotReachable)
                        ChatStateSliderButton_onValueChanged(value);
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

        /// <summary>
        /// Sends the chosen friendly-game request mode and handles the response the same way as the
        /// chat toggle.
        /// </summary>
        private void FriendlyGameStateSliderDropDown_onValueChanged(FriendlyGameRequest value)
        {
            ServiceResponse resultResponse = null;
            _serviceRunner
                .Run(_accountService.SetFriendlyGameState(value, response => resultResponse = response), false,
                    AsyncTaskPriority.High)
                .onFinish = () =>
            {
                if (resultResponse.isHandled)
                    return true;

                if (resultResponse.isSucceeded)
                    return true;

                var result = _serviceRunner.Prompt(resultResponse, RetryMode.RetryOrQuit);
                result.onRetry = () =>
                {
                    if (resultResponse.isInternetNotReachable)
                        FriendlyGameStateSliderDropDown_onValueChanged(value);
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

        /// <summary>
        /// Same flow as the chat toggle, applied to the notification setting.
        /// </summary>
        private void NotificationStateSliderButton_onValueChanged(bool value)
        {
            ServiceResponse resultResponse = null;
            _serviceRunner.Run(_accountService.SetNotificationState(value, response => resultResponse = response),
                false, AsyncTaskPriority.High).onFinish = () =>
            {
                if (resultResponse.isHandled)
                    return true;

                if (resultResponse.isSucceeded)
                    return true;

                var result = _serviceRunner.Prompt(resultResponse, RetryMode.RetryOrQuit);
                result.onRetry = () =>
                {
                    if (resultResponse.isInternetNotReachable)
                        NotificationStateSliderButton_onValueChanged(value);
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

        private void Start()
        {
            // The controls are set before any listener below is attached, so these assignments
            // cannot trigger the send methods.
            chatStateSliderButton.SetValueSilently(_accountService.data.chatEnabled);
            friendlyGameStateSliderDropDown.value = (int)_accountService.data.friendlyGameRequest;
            // RefreshShownValue updates the dropdown's caption to match the newly set index.
            friendlyGameStateSliderDropDown.RefreshShownValue();
            notificationStateSliderButton.SetValueSilently(_accountService.data.notificationEnabled);

            chatStateSliderButton.onValueChanged += value =>
            {
                AudioPlayer.instance.Play(value ? "AudioSliderActivate" : "AudioSliderDeactivate");
                ChatStateSliderButton_onValueChanged(value);
            };
            friendlyGameStateSliderDropDown.onValueChanged.AddListener(value =>
            {
                // Indices 0 and 1 play the activate clip and higher ones play the deactivate clip;
                // for example, selecting index 2 plays AudioSliderDeactivate.
                AudioPlayer.instance.Play(value <= 1 ? "AudioSliderActivate" : "AudioSliderDeactivate");
                FriendlyGameStateSliderDropDown_onValueChanged((FriendlyGameRequest)value);
            });
            notificationStateSliderButton.onValueChanged += value =>
            {
                AudioPlayer.instance.Play(value ? "AudioSliderActivate" : "AudioSliderDeactivate");
                NotificationStateSliderButton_onValueChanged(value);
            };
        }
        
        public override void OnOpen(bool initial)
        {
            // An open call with initial false closes the page instead.
            if (initial)
                gameObject.SetActive(true);
            else
                Close();
        }

        protected override void OnClose()
        {
            gameObject.SetActive(false);
            base.OnClose();
        }
    }
}
