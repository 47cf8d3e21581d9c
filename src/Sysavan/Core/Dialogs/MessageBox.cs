/*
 * A dialog with a title, a message and up to four buttons picked by a bit mask. A click or Escape
 * records the choice in selectedButton and then closes. Because onClose handlers run a frame
 * later, they can read the choice. messageType is only stored for callers.
 */
using TMPro;

namespace Sysavan.Core.Dialogs
{
    public class MessageBox : DialogBox
    {
        /// <summary>
        /// Values are distinct bits so they combine with |, e.g. Ok | Cancel = 9 shows only those
        /// two buttons.
        /// </summary>
        public static class Button
        {
            public const int Ok = 1;
            public const int Yes = 2;
            public const int No = 4;
            public const int Cancel = 8;
        }

        public TextMeshProUGUI messageText;
        public UnityEngine.UI.Button okButton;
        public UnityEngine.UI.Button yesButton;
        public UnityEngine.UI.Button noButton;
        public UnityEngine.UI.Button cancelButton;

        public MessageType messageType { get; private set; }
        /// <summary>
        /// Keeps the previous choice until a new one is made, since Open does not reset it.
        /// </summary>
        public int selectedButton { get; private set; }

        public MessageBox Open(string title, string message, int buttons = Button.Ok, MessageType type = MessageType.Ok)
        {
            this.title = title;
            messageText.text = message;
            messageType = type;
            okButton.gameObject.SetActive((buttons & Button.Ok) != 0);
            yesButton.gameObject.SetActive((buttons & Button.Yes) != 0);
            noButton.gameObject.SetActive((buttons & Button.No) != 0);
            cancelButton.gameObject.SetActive((buttons & Button.Cancel) != 0);
            Open();
            return this;
        }

        public override void Escape()
        {
            base.Escape();
            // Reports Cancel whether or not the Cancel button is shown.
            Select(Button.Cancel);
        }

        protected override void Awake()
        {
            base.Awake();
            okButton.onClick.AddListener(() => Select(Button.Ok));
            yesButton.onClick.AddListener(() => Select(Button.Yes));
            noButton.onClick.AddListener(() => Select(Button.No));
            cancelButton.onClick.AddListener(() => Select(Button.Cancel));
        }

        void Select(int button)
        {
            selectedButton = button;
            Close();
        }
    }
}
