/*
 * Renders a text chat message with the author's info and role and the message text taken from the
 * raw message by the messaging service. A body color sets the viewer's own messages apart from
 * others'.
 */
using Sysavan.Core;
using Sysavan.Core.Attributes;
using Sysavan.Presentation.Avatars;
using Sysavan.Services.Models.Groups;
using Sysavan.Services.Models.Groups.Events;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Groups.Group.Chat.EventViews
{
    public class TextMessageGroupEventView : MessageGroupEventView
    {
        public float minHeight = 151.5f;

        //Views
        public Button bodyButton;
        public Color currentUserColor;
        public TextMeshProUGUI groupRoleText;
        public TextMeshProUGUI messageText;
        public Color otherUserColor;
        public UserInfoView userInfoView;

        // Methods
        protected override void SetMessage(GroupDetailsMemberServiceOutput user, bool isCurrentUser)
        {
            userInfoView.Set(user.id, user.displayName, user.avatarPartIds, 0, user.level);
            groupRoleText.text = user.role.GetDisplayName();
            messageText.text = messagingService.GetTextFromMessage(data.message).StripSurrogatePairs();
            // isCurrentUser comes from the base Set, so the viewer's own messages get
            // currentUserColor on the body button's graphic.
            bodyButton.targetGraphic.color = isCurrentUser ? currentUserColor : otherUserColor;
        }
    }
}
