/*
 * Shows a fixed caption announcing that the group game started; the caption names no user, and
 * clicking the cell opens no dialog.
 */
using Sysavan.Presentation.HomePage.Dialogs;

namespace Sysavan.Presentation.HomePage.Groups.Group.Chat.EventViews {
    public class GameStartedGroupEventView : GroupEventView {
        public override void Set(Services.Models.Groups.GroupEventServiceOutput groupEvent) {
            base.Set(groupEvent);
            captionText.text = $"بازی گروهی آغاز شد";
        }

        protected override UserDialogBox OpenUserDialogBox() {
            return null;
        }
    }
}
