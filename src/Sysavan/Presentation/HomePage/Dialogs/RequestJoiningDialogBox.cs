/*
 * Asks the player for a short message and reports whether they chose send or cancel, without
 * making any service call itself. Open shows both buttons, and Awake wires them to OnButtonClick.
 * Awake also keeps the send button enabled only while the stripped message is non-empty. A send
 * click raises onSendButtonClick before closing, leaving the choice in selectedButton and the text
 * in requestMessage.
 */
using System;
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using Sysavan.Presentation.Audios;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Dialogs
{
    public class RequestJoiningDialogBox : DialogBox
    {
        // Constants
        public const int BTN_NONE = 0x0;
        public const int BTN_SEND = 0x1;
        public const int BTN_CANCEL = 0x2;
        /// <summary>
        /// Works out to 0x3.
        /// </summary>
        public const int BTN_ALL_BUTTONS = RequestJoiningDialogBox.BTN_SEND | RequestJoiningDialogBox.BTN_CANCEL;

        // Fields
        private int _buttonFlags;

        [Header("Buttons")]
        public Button cancelButton;
        public Button sendButton;
        public TMP_InputField reuqestMessageInputField;


        // Properties
        public virtual int buttonFlags
        {
            get => this._buttonFlags;
            set
            {
                this._buttonFlags = value;
                // Shows or hides each button by its bit; a button that is not assigned is skipped.
                this.sendButton?.gameObject.SetActive((value & RequestJoiningDialogBox.BTN_SEND) != 0);
                this.cancelButton?.gameObject.SetActive((value & RequestJoiningDialogBox.BTN_CANCEL) != 0);
            }
        }
        /// <summary>
        /// The input field's text after StringUtils.StripSurrogatePairs; the send-button check uses
        /// this value rather than the raw text.
        /// </summary>
        public string requestMessage => StringUtils.StripSurrogatePairs(this.reuqestMessageInputField.text);
        public int selectedButton { get; protected set; }

        // Methods
        public override void Escape()
        {
            // Escape acts only while cancel is in the mask, then takes the cancel path.
            if ((this.buttonFlags & RequestJoiningDialogBox.BTN_CANCEL) != 0)
            {
                base.Escape();
                this.OnButtonClick(this.cancelButton);
            }
        }
        /// <summary>
        /// Declared with new rather than override, so the mask is reset only when Open is called
        /// through this type; both buttons are shown before the base opens the dialog.
        /// </summary>
        public new RequestJoiningDialogBox Open()
        {
            this.SetButtons(RequestJoiningDialogBox.BTN_SEND | RequestJoiningDialogBox.BTN_CANCEL);
            base.Open();
            return this;
        }
        public RequestJoiningDialogBox SetButtons(int buttonFlags)
        {
            this.buttonFlags = buttonFlags;
            return this;
        }


        // Events
        public event Action onSendButtonClick;

        protected override void Awake()
        {
            base.Awake();
            this.sendButton?.onClick.AddListener(() => this.OnButtonClick(this.sendButton));
            this.cancelButton?.onClick.AddListener(() => this.OnButtonClick(this.cancelButton));

            // The listener runs only on edits, so this code changes the send button's interactable
            // state only after the first change to the text.
            this.reuqestMessageInputField.onValueChanged.AddListener(value =>
            {
                this.sendButton.interactable = !string.IsNullOrEmpty(this.requestMessage);
            });
        }
        protected virtual void OnButtonClick(Button sender)
        {
            AudioPlayer.instance.Play("AudioClick");
            if (sender == this.sendButton)
            {
                this.selectedButton = RequestJoiningDialogBox.BTN_SEND;
                this.onSendButtonClick?.Invoke();
                // The event is raised before Close, so handlers run while the dialog is still
                // open.
                this.Close();
            }
            else if (sender == this.cancelButton)
            {
                this.selectedButton = RequestJoiningDialogBox.BTN_CANCEL;
                this.Close();
            }
            else
                this.selectedButton = RequestJoiningDialogBox.BTN_NONE;
        }
    }
}
