/*
 * Offers the same buy, ad or cancel choice as the coin dialog and closes on every click. It also
 * shows a countdown, refreshed every frame, until the next ad may be shown. Update drives
 * UpdateCooldownTimer, which compares both ad times from the ads service with ServerTime.now and
 * sets the ad button and timer text from the result.
 */
using System;
using Sysavan.Core.Dialogs;
using Sysavan.Presentation.Audios;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Dialogs
{
    public class RunOutOfEnergyDialogBox : DialogBox
    {
        // Constants
        public const int BTN_NONE = 0x0;
        public const int BTN_BUY = 0x1;
        public const int BTN_ADS = 0x2;
        public const int BTN_CANCEL = 0x4;
        public const int BTN_ALL_BUTTONS = RunOutOfEnergyDialogBox.BTN_BUY | RunOutOfEnergyDialogBox.BTN_ADS | RunOutOfEnergyDialogBox.BTN_CANCEL;
        // Fields
        private IAdsService _adsService;

        public Button adsButton;
        public Button buyButton;
        public Button cancelButton;
        public Transform cooldownTimerContainer;
        public TextMeshProUGUI cooldownTimerText;

        // Properties
        public int selectedButton { get; protected set; }
        private DateTime? _adsWatchedTime => this._adsService.adsWatchedTime;
        /// <summary>
        /// The time at which another ad becomes allowed; together with adsWatchedTime it defines
        /// the cooldown.
        /// </summary>
        private DateTime? _nextAdValidTime => this._adsService.nextAdValidTime;
        // Methods
        public override void Escape()
        {
            base.Escape();
            this.OnButtonClick(this.cancelButton);
        }
        [Inject]
        public void InjectServices(IAdsService adsService)
        {
            this._adsService = adsService;
        }
        protected override void Awake()
        {
            base.Awake();
            this.buyButton?.onClick.AddListener(() => this.OnButtonClick(this.buyButton));
            this.adsButton?.onClick.AddListener(() => this.OnButtonClick(this.adsButton));
            this.cancelButton?.onClick.AddListener(() => this.OnButtonClick(this.cancelButton));
        }
        protected virtual void OnButtonClick(Button sender)
        {
            AudioPlayer.instance.Play("AudioClick");
            if (sender == this.buyButton)
                this.selectedButton = RunOutOfEnergyDialogBox.BTN_BUY;
            else if (sender == this.adsButton)
                this.selectedButton = RunOutOfEnergyDialogBox.BTN_ADS;
            else if (sender == this.cancelButton)
                this.selectedButton = RunOutOfEnergyDialogBox.BTN_CANCEL;
            else
                this.selectedButton = RunOutOfEnergyDialogBox.BTN_NONE;
            this.Close();
        }
        protected override void Update()
        {
            base.Update();
            this.UpdateCooldownTimer();
        }
        private void UpdateCooldownTimer()
        {
            // Without both times there is no cooldown to show, so the timer is hidden and the ad
            // button's interactable state is left as it was.
            if (!this._adsWatchedTime.HasValue || !this._nextAdValidTime.HasValue)
            {
                this.cooldownTimerContainer.gameObject.SetActive(false);
                return;
            }
            // elapsed cancels out the watched time, so the remainder equals nextAdValidTime minus
            // now. Example: watched at 10:00, next valid at 10:30 and now 10:12 gives 30 - 12 = 18
            // minutes.
            var elapsed = ServerTime.now - this._adsWatchedTime.Value;
            var remainingMinutes =
                (this._nextAdValidTime.Value - this._adsWatchedTime.Value - elapsed).TotalMinutes;
            // The ad button is enabled only after the time has passed; at exactly zero it stays
            // disabled while the timer is hidden.
            this.adsButton.interactable = remainingMinutes < 0;
            this.cooldownTimerContainer.gameObject.SetActive(remainingMinutes > 0);
            if (remainingMinutes < 0)
                return;

            // The text is built from the seconds part, prefixed with the minutes and hours parts
            // only when they are non-zero. Example: 18.5 minutes gives 18 minutes and 30 seconds,
            // with no hours part.
            var ts = TimeSpan.FromMinutes(remainingMinutes);
            var result = $"{ts.Seconds} ثانیه";
            if (ts.Minutes > 0)
                result = $" {ts.Minutes} دقیقه و " + result;
            if (ts.Hours > 0)
                result = $" {ts.Hours} ساعت و" + result;

            this.cooldownTimerText.text = result + " تا نمایش تبلیغ";
        }
    }
}
