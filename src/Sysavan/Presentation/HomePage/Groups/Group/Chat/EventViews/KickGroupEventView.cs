/*
 * Shows a kick event that names both the kicker and the kicked member, each resolved separately
 * through ResolveDisplayName; the click handler returns null, so no dialog opens.
 */
using Sysavan.Services.Models.Groups.Events;

namespace Sysavan.Presentation.HomePage.Groups.Group.Chat.EventViews {
    public class KickGroupEventView : GroupEventView {
        /// <summary>
        /// The cast hides the base data, so a non-kick event throws InvalidCastException.
        /// </summary>
        public KickGroupEvent data => (KickGroupEvent) base.data;

        public override void Set(Services.Models.Groups.GroupEventServiceOutput groupEvent) {
            base.Set(groupEvent);
            captionText.text = $"{ResolveDisplayName(data.kickerUser.id, data.kickerUser.displayName)}، {ResolveDisplayName(data.kickedUser.id, data.kickedUser.displayName)} را از گروه اخراج کرد";
        }

        protected override Dialogs.UserDialogBox OpenUserDialogBox() {
            return null;
        }
    }
}
