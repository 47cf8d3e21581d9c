/*
 * A popup entry whose Preview highlights only itself and applies its part to the shop's default
 * avatar.
 */
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.HomePage.Home.AvatarShop;
using Sysavan.Presentation.HomePage.Home.AvatarShop.Scroller;

namespace Sysavan.AvatarTest
{
    public class GroupAvatar : FeatureAvatar
    {
        public override void Preview()
        {
            var avatarShopUI = AvatarShopUI.Instance;
            avatarShopUI.SetDefaultAvatar();
            // Clearing the popup's frames before enabling this one leaves only this entry
            // highlighted.
            avatarShopUI.AvatarPopup.DeactivateFrames();

            avatarShopUI.AvatarPopup.Details = Details;
            Frame.enabled = true;
            SetAvatarPart(avatarShopUI.GetDefaultAvatar());
            AudioPlayer.instance.Play("AudioClick");
        }
    }
}
