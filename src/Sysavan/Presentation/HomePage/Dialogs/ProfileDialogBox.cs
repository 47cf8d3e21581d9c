/*
 * Shows another user's stats in a StatsUI, with a single cancel button. Open sets the cancel bit,
 * opens the dialog and then fills the stats. Both the button and Escape lead through OnButtonClick
 * to Close.
 */
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.HomePage.Statistics.Stats;
using Sysavan.Services;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Dialogs
{
    public class ProfileDialogBox : Core.Dialogs.DialogBox
    {
        /// <summary>
        /// There is only one button, so the all-buttons mask equals BTN_CANCEL (1).
        /// </summary>
        public const int BTN_ALL_BUTTONS = 0x1;
        public const int BTN_CANCEL = 0x1;
        public const int BTN_NONE = 0;

        public StatsUI statsUI;

        [Header("Buttons")]
        public Button cancelButton;

        int _buttonFlags;
        public virtual int buttonFlags { get => _buttonFlags; set {
            _buttonFlags = value;

            cancelButton?.gameObject.SetActive((value & BTN_CANCEL) != 0);
        } }
        public int selectedButton { get; protected set; }

        /// <summary>
        /// Escape closes the dialog only while the cancel bit is set; with buttonFlags at 0 it does
        /// nothing.
        /// </summary>
        public override void Escape()
        {
            if ((buttonFlags & BTN_CANCEL) != 0)
            {
                base.Escape();
                OnButtonClick(cancelButton);
            }
        }

        public ProfileDialogBox Open(Services.Models.Users.UserStatsServiceOutput userProfileData)
        {
            buttonFlags = BTN_CANCEL;

            Open();

            statsUI.UpdateUI(userProfileData);

            return this;
        }
    
        protected override void Awake()
        {
            base.Awake();

            cancelButton?.onClick.AddListener(() => OnButtonClick(cancelButton));
        }
        /// <summary>
        /// Records which button was pressed; any sender other than cancelButton sets BTN_NONE and
        /// leaves the dialog open.
        /// </summary>
        protected virtual void OnButtonClick(Button sender)
        {
            AudioPlayer.instance.Play("AudioClick");

            if (sender == cancelButton)
            {
                selectedButton = BTN_CANCEL;
                Close();
            }
            else
            {
                selectedButton = BTN_NONE;
            }
        }
    }
}
