/*
 * Offers buy, watch-ad or cancel when the player is short of coins, but performs none of these
 * actions itself. Every click, including one triggered by Escape, records the chosen button in
 * selectedButton and closes the dialog.
 */
using System;
using Sysavan.Core.Dialogs;
using Sysavan.Presentation.Audios;
using Sysavan.Services;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Dialogs
{
    public class RunOutOfCoinDialogBox : DialogBox
    {
        // Constants
        public const int BTN_NONE = 0x0;
        public const int BTN_BUY = 0x1;
        public const int BTN_ADS = 0x2;
        public const int BTN_CANCEL = 0x4;
        public const int BTN_ALL_BUTTONS = RunOutOfCoinDialogBox.BTN_BUY | RunOutOfCoinDialogBox.BTN_ADS | RunOutOfCoinDialogBox.BTN_CANCEL;
        // Fields
        private IAdsService _adsService;

        public Button adsButton;
        public Button buyButton;
        public Button cancelButton;

        // Properties
        public int selectedButton { get; protected set; }
        private DateTime? _adsWatchedTime => this._adsService.adsWatchedTime;
        // Methods
        public override void Escape()
        {
            // Unlike the mask-based dialogs, Escape always runs and is handled as a cancel click.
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
            // Null-conditional wiring skips any button that is not assigned.
            this.buyButton?.onClick.AddListener(() => this.OnButtonClick(this.buyButton));
            this.adsButton?.onClick.AddListener(() => this.OnButtonClick(this.adsButton));
            this.cancelButton?.onClick.AddListener(() => this.OnButtonClick(this.cancelButton));
        }
        protected virtual void OnButtonClick(Button sender)
        {
            AudioPlayer.instance.Play("AudioClick");
            if (sender == this.buyButton)
                this.selectedButton = RunOutOfCoinDialogBox.BTN_BUY;
            else if (sender == this.adsButton)
                this.selectedButton = RunOutOfCoinDialogBox.BTN_ADS;
            else if (sender == this.cancelButton)
                this.selectedButton = RunOutOfCoinDialogBox.BTN_CANCEL;
            else
                this.selectedButton = RunOutOfCoinDialogBox.BTN_NONE;
            // Close runs for every sender, including one that matches no button, which leaves
            // selectedButton at BTN_NONE.
            this.Close();
        }
    }
}
