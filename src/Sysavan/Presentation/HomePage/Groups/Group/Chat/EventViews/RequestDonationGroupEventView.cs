/*
 * Shows a group member's request for a coin or energy donation, with a donate button, a donor list
 * and a progress bar of how full the request is. Set fills the caption, role, icon and donor
 * names, wires the button to Donate, and calls UpdateUI. UpdateUI derives the bar and the amount
 * texts from the event's donationCapacity. Donate checks level, capacity and balance locally
 * before asking the server, then writes the returned capacity back into the group's cached event
 * and redraws. RefreshCellView simply re-runs Set with the stored event.
 */
using System.Linq;
using Sysavan.Core.Attributes;
using Sysavan.Core.Dialogs;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Groups;
using Sysavan.Services.Models.Groups.Events;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Groups.Group.Chat.EventViews
{
    public class RequestDonationGroupEventView : GroupEventView
    {
        /// <summary>
        /// Full request size is two donations of the configured per-donation amount; for example, a
        /// donating amount of 50 coins gives 100.
        /// </summary>
        public int coinCapacity => _startupService.gameData.settings.donatingCoinAmount * 2;
        public int energyCapacity => _startupService.gameData.settings.donatingEnergyAmount * 2;

        //Views
        public Sprite coinSprite;
        public Button donateButton;
        public TextMeshProUGUI donateButtonText;
        public Image donateIconImage;
        public TextMeshProUGUI donationAmountText;
        public TextMeshProUGUI donorNamesText;
        public Sprite energySprite;
        public TextMeshProUGUI groupRoleText;
        public ProgressBar progressBar;

        //Services
        IAccountService _accountService;
        IStartupService _startupService;
        IApplicationService _applicationService;
        ServiceRunner _serviceRunner;

        // Properties
        public new RequestDonationGroupEvent data => (RequestDonationGroupEvent) base.data;

        //Injections
        [Inject]
        public void InjectServices(ServiceRunner serviceRunner, IApplicationService applicationService, IAccountService accountService, IStartupService startupService)
        {
            _serviceRunner = serviceRunner;
            _applicationService = applicationService;
            _accountService = accountService;
            _startupService = startupService;
        }

        //Methods
        public override void RefreshCellView()
        {
            Set(groupEvent);
        }

        public override void Set(GroupEventServiceOutput groupEvent)
        {
            base.Set(groupEvent);

            var user = GetUser(data.user.id);
            captionText.text = $"{ResolveDisplayName(data.user.id, data.user.displayName)} درخواست {data.donationType.GetDisplayName()} کرد";
            groupRoleText.text = (user == null ? data.user.role : user.role).GetDisplayName();

            //Donate Button
            donateButton.onClick.RemoveAllListeners();
            donateButton.onClick.AddListener(() =>
            {
                Donate();
                AudioPlayer.instance.Play("AudioClick");
            });

            donateIconImage.sprite = data.donationType == GroupDonationType.Coin ? coinSprite : energySprite;
            // Donor names go on separate lines after a header. A null or empty donor array makes
            // the lifted comparison false and leaves the text empty.
            donorNamesText.text = data.donors?.Length > 0 ? "اهدا کنندگان: \n\n\n\n\n" + string.Join("\n\n\n\n", data.donors.Select(donor => ResolveDisplayName(donor.user.id, donor.user.displayName))) : "";

            //ProgressBar
            if (!progressBar.initialized)
            {
                progressBar.Initialize();
            }

            //UI
            UpdateUI();
        }

        protected override UserDialogBox OpenUserDialogBox()
        {
            if (IsCurrentUser(data.user.id))
            {
                return null;
            }

            return base.OpenUserDialogBox().Open("کاربر", data.user.id);
        }

        /// <summary>
        /// Donating to one's own request does nothing. Each remaining check shows a prompt and
        /// stops before any request is sent.
        /// </summary>
        void Donate()
        {
            // Accounts below level 5 may not donate.
            const int minimumLevel = 5;

            if (IsCurrentUser(data.user.id))
            {
                return;
            }

            //Check Needs
            if (accountService.data.level < minimumLevel)
            {
                _serviceRunner.Prompt($"برای اهدا باید سطحت {minimumLevel} باشه");
                return;
            }

            if (data.capacityReached)
            {
                _serviceRunner.Prompt("ظرفیت اهدا پر شده");
                return;
            }

            // The balance must cover one per-donation amount of the requested type, not the full
            // request.
            if (data.donationType == GroupDonationType.Coin && accountService.data.coins < _startupService.gameData.settings.donatingCoinAmount)
            {
                _serviceRunner.Prompt("سکه کافی نداری");
                return;
            }

            if (data.donationType == GroupDonationType.Energy && accountService.data.energies < _startupService.gameData.settings.donatingEnergyAmount)
            {
                _serviceRunner.Prompt("انرژی کافی نداری");
                return;
            }

            // The event id and data are copied into locals so the callback updates the event this
            // donation was for, even if the view is given another event before the response
            // arrives.
            var tempId = id;
            var tempData = data;
            ServiceResponse<DonateServiceOutput> serviceResponse = null;

            _serviceRunner.Run(groupService.Donate(tempId, tempData.donationType, response => serviceResponse = response)).onFinish = () =>
            {
                if (serviceResponse.isHandled)
                {
                    return true;
                }

                if (serviceResponse.isSucceeded)
                {
                    // The server's donateAmount is stored as the new donationCapacity and written
                    // into the group's cached event list, so later redraws of that event see it.
                    tempData.donationCapacity = serviceResponse.output.donateAmount;
                    groupService.currentGroup.events.Find(c => c.id == tempId).data = tempData;
                    UpdateUI();
                    return true;
                }

                MessageBoxResult result;
                switch (serviceResponse.resultCode)
                {
                    // This case returns straight after the prompt, so no retry or quit handlers
                    // are attached.
                    case ApiResultCode.PermissionNotAllowed:
                        result = _serviceRunner.Prompt("امروز دیگه نمیتونی به این شخص اهدا کنی");
                        return true;
                    case ApiResultCode.Full:
                        // A Full reply marks the request as filled by setting capacity to 2, the
                        // value UpdateUI treats as a complete bar.
                        tempData.donationCapacity = 2;
                        groupService.currentGroup.events.Find(c => c.id == tempId).data = tempData;
                        UpdateUI();

                        result = _serviceRunner.Prompt("ظرفیت اهدا پر شده");
                        return true;
                    default:
                        result = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                        break;
                }

                // Retry re-runs Donate, including its local checks, only after lost connectivity;
                // otherwise it restarts the application.
                result.onRetry = () =>
                {
                    if (serviceResponse.isInternetNotReachable)
                    {
                        Donate();
                        return;
                    }

                    _applicationService.Restart();
                };
                result.onQuit = _applicationService.Quit;
                return true;
            };
        }

        void UpdateUI()
        {
            // The button works only while there is room left and the request belongs to someone
            // else.
            donateButton.interactable = !data.capacityReached && !IsCurrentUser(data.user.id);

            //ProgressBar
            var donationCapacityRatio = Mathf.Clamp01((float) data.donationCapacity / 2);
            var finalCapacity = data.donationType == GroupDonationType.Coin ? coinCapacity : energyCapacity;
            var donationAmount = (int) (finalCapacity * donationCapacityRatio);

            progressBar.amount = donationCapacityRatio;
            donationAmountText.text = $"{donationAmount}/{finalCapacity}";

            // The button label is half the full capacity, which is one per-donation amount, such
            // as 50 of 100.
            donateButtonText.text = ((int) (finalCapacity * 0.5f)).ToString();
        }
    }
}
