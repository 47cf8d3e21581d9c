/*
 * Shows one support report with its reply and its age, and asks for confirmation before deleting
 * it. Set strips surrogate pairs from both texts and hides the reply panel when there is no reply.
 * It formats the creation time relative to server time and wires the delete button to a message
 * box whose Yes answer invokes onDelete.
 */
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using Sysavan.Core.Views;
using Sysavan.Services.Infrastructure;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Settings
{
    public class ReportItemView : MonoBehaviour, IItemView
    {
        public TextMeshProUGUI createdDateText;
        public Button deleteButton;
        public Transform replyPanel;
        public TextMeshProUGUI replyText;
        public TextMeshProUGUI reportText;

        /// <summary>
        /// Left empty because the row reacts only to its own delete button.
        /// </summary>
        public void RegisterOnClick(System.Action onClick)
        {
        }

        public void Set(
            string report,
            string reply,
            System.DateTime createdDate,
            System.Action onDelete)
        {
            // The reply is stripped before the emptiness check, so the panel is hidden whenever
            // stripping leaves no text.
            reply = StringUtils.StripSurrogatePairs(reply);
            this.reportText.text = StringUtils.StripSurrogatePairs(report);
            this.replyText.text = reply;
            this.replyPanel.gameObject.SetActive(!string.IsNullOrEmpty(reply));
            this.createdDateText.text = DateTimeUtils.ToPersianElapsedTimeString(createdDate, ServerTime.now);
            // Removing earlier listeners stops a reused row from deleting a report it showed
            // before.
            this.deleteButton.onClick.RemoveAllListeners();
            this.deleteButton.onClick.AddListener(() =>
            {
                MessageBox messageBox = DialogBoxManager
                    .Get<MessageBox>()
                    .Open(
                        "هشدار",
                        "مطمئنی که می\u200Cخوای پاک کنی؟",
                        14,
                        MessageType.Information);
                messageBox.onClose += (DialogBox dialogBox) =>
                {
                    // Any close other than Yes leaves the report untouched.
                    if ((dialogBox as MessageBox).selectedButton != MessageButtons.Yes)
                    {
                        return;
                    }

                    onDelete?.Invoke();
                };
            });
        }
    }
}
