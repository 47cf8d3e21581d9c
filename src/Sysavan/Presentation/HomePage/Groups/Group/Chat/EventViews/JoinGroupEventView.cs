/*
 * Shows that a member joined the group under their resolved display name; a click opens that
 * member's dialog, except when the member is the signed-in user.
 */
namespace Sysavan.Presentation.HomePage.Groups.Group.Chat.EventViews {
    public class JoinGroupEventView : GroupEventView {
        public override void Set(Services.Models.Groups.GroupEventServiceOutput groupEvent) {
            base.Set(groupEvent);
            captionText.text = $"{ResolveDisplayName(data.user.id, data.user.displayName)} به گروه پیوست";
        }

        protected override Dialogs.UserDialogBox OpenUserDialogBox() {
            if (IsCurrentUser(data.user.id)) return null;
            return base.OpenUserDialogBox().Open("کاربر", data.user.id);
        }
    }
}
