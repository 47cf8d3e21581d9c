/*
 * A dialog showing a message and a value; Open overwrites only the texts passed as non-null, so a
 * null keeps what the previous opening showed. Escape and clicks on the dim background both close
 * it.
 */
using TMPro;
using UnityEngine.UI;

namespace Sysavan.Core.Dialogs
{
    public class BalloonBox : DialogBox
    {
        public TextMeshProUGUI messageText;
        public TextMeshProUGUI valueText;
        public Button dimButton;

        public string message { get => messageText.text; set => messageText.text = value; }
        public string value { get => valueText.text; set => valueText.text = value; }

        /// <summary>
        /// Returns itself so calls can chain after DialogBoxManager.Get.
        /// </summary>
        public BalloonBox Open(string message = null, string value = null)
        {
            if (message != null) this.message = message;
            if (value != null) this.value = value;
            base.Open();
            return this;
        }

        public override void Escape()
        {
            base.Escape();
            Close();
        }

        protected override void Awake()
        {
            base.Awake();
            dimButton.onClick.AddListener(() => Close());
        }
    }
}
