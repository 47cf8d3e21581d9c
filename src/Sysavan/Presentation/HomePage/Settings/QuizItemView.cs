/*
 * Displays one quiz entry in a list. Set fills in the title and category icon, and picks the
 * background sprite, status icon and title colour from the verification state. RegisterOnClick
 * attaches one click handler to the row's button.
 */
using Sysavan.Core.Views;
using Sysavan.Domain.Enums;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Settings
{
    public class QuizItemView : MonoBehaviour, IItemView
    {
        public Image backgroundImage;
        public Button button;
        public Image categoryIconImage;
        public Sprite[] statusBackgroundSprites;
        public Image statusIconImage;
        public Sprite[] statusIconSprites;
        public TextMeshProUGUI titleText;
        public Color PendingColor;
        public Color AcceptedColor;
        public Color RejectedColor;

        public void RegisterOnClick(System.Action onClick)
        {
            // Clearing the old listeners first means a reused row keeps only the latest handler,
            // so earlier handlers no longer fire.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => onClick());
        }

        public void Set(string title, Sprite categoryIcon, VerificationState verificationState)
        {
            this.titleText.text = title;
            this.categoryIconImage.sprite = categoryIcon;

            // The state's integer value indexes both sprite arrays. Each array therefore needs one
            // entry per VerificationState value, in enum order, or an IndexOutOfRangeException is
            // thrown.
            this.backgroundImage.sprite = this.statusBackgroundSprites[(int)verificationState];
            this.statusIconImage.sprite = this.statusIconSprites[(int)verificationState];
            // A state not listed below leaves the title colour as the previous Set call left it.
            switch (verificationState)
            {
                case VerificationState.Rejected:
                    this.titleText.color = this.RejectedColor;
                    break;
                case VerificationState.Pending:
                    this.titleText.color = this.PendingColor;
                    break;
                case VerificationState.Accepted:
                    this.titleText.color = this.AcceptedColor;
                    break;
            }
        }
    }
}
