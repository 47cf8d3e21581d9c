/*
 * Renders a sticker chat message: the author's avatar, name and level, their role label, and the
 * sticker image resolved from the message through the messaging service.
 */
using Sysavan.Core.Attributes;
using Sysavan.Presentation.Avatars;
using Sysavan.Services.Models.Groups;
using Sysavan.Services.Models.Groups.Events;
using TMPro;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Groups.Group.Chat.EventViews
{
    public class StickerMessageGroupEventView : MessageGroupEventView
    {
        // Views
        public TextMeshProUGUI groupRoleText;
        public Image stickerImage;
        public UserInfoView userInfoView;

        // Methods
        protected override void SetMessage(GroupDetailsMemberServiceOutput user, bool isCurrentUser)
        {
            // The author record arrives from MessageGroupEventView.Set, already filled with
            // account data for the viewer's own messages.
            userInfoView.Set(user.id, user.displayName, user.avatarPartIds, 0, user.level);
            groupRoleText.text = user.role.GetDisplayName();
            stickerImage.sprite = messagingService.GetSticker(messagingService.GetStickerIdFromMessage(data.message)).sprite;
        }
    }
}
