/*
 * Shows a role-change event: the caption joins the member's resolved name with the new role's
 * display name, and clicking opens the member dialog except for the signed-in user.
 */
using Sysavan.Core;
using Sysavan.Core.Attributes;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Groups.Events;

namespace Sysavan.Presentation.HomePage.Groups.Group.Chat.EventViews {
    public class ChangeRoleGroupEventView : GroupEventView {
        /// <summary>
        /// Hides the base data with a cast, so an event of any other type throws
        /// InvalidCastException here.
        /// </summary>
        public ChangeRoleGroupEvent data => (ChangeRoleGroupEvent) base.data;

        public override void Set(Services.Models.Groups.GroupEventServiceOutput groupEvent) {
            base.Set(groupEvent);
            captionText.text = $"{ResolveDisplayName(data.user.id, data.user.displayName)} {data.newGroupRole.GetDisplayName()} شد";
        }

        protected override UserDialogBox OpenUserDialogBox() {
            if (IsCurrentUser(data.user.id)) return null;
            return base.OpenUserDialogBox().Open("کاربر", data.user.id);
        }

    }
}
