/*
 * Shows the outcome of a join request: the status picks the button sprite and the text color
 * (Accepted versus every other status), plus a caption template whose {0} is filled with the
 * requester's resolved name. Clicking opens the requester's dialog unless they are the signed-in
 * user.
 */
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Services.Models.Groups.Events;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Groups.Group.Chat.EventViews {
    public class JoinResultGroupEventView : GroupEventView {

        public Sprite acceptedSprite;

        public Color acceptedTextColor;
        public Sprite declinedSprite;
        public Color declinedTextColor;
        public TMPro.TextMeshProUGUI outlineText;

        public JoiningResultGroupEvent data => (JoiningResultGroupEvent) base.data;

        public override void Set(Services.Models.Groups.GroupEventServiceOutput groupEvent) {
            base.Set(groupEvent);
            (button.targetGraphic as Image).sprite = data.status == GroupJoiningStatus.Accepted ? acceptedSprite : declinedSprite;
            outlineText.color = data.status == GroupJoiningStatus.Accepted ? acceptedTextColor : declinedTextColor;
            string caption = null;
            switch (data.status) {
                case GroupJoiningStatus.Accepted:
                    caption = "درخواست پیوستن {0} به گروه تایید شد";
                    break;
                case GroupJoiningStatus.Rejected:
                    caption = "درخواست پیوستن {0} به گروه رد شد";
                    break;
                case GroupJoiningStatus.UserIsInGroup:
                    caption = "عضویت {0} قبلا تایید شده";
                    break;
                case GroupJoiningStatus.UserIsInAnotherGroup:
                    caption = "{0} در گروه دیگری است";
                    break;
            }
            // string.Format puts the resolved name wherever the chosen template places {0}, at the
            // start or in the middle.
            captionText.text = string.Format(caption, ResolveDisplayName(data.user.id, data.user.displayName));
        }

        protected override UserDialogBox OpenUserDialogBox() {
            if (IsCurrentUser(data.user.id)) return null;
            return base.OpenUserDialogBox().Open("کاربر", data.user.id);
        }
    }
}
