/*
 * Settings page that, opened with initial true, activates itself and opens its manageAccountUI
 * child, passing itself; any other open call closes it, and closing hides its GameObject.
 */
using Sysavan.Core;

namespace Sysavan.Presentation.HomePage.Settings
{
    public class AccountSettingUI : Page
    {
        public ManageAccountUI manageAccountUI; // Child page

        public override void OnOpen(bool initial)
        {
            if (initial)
            {
                gameObject.SetActive(true);
                manageAccountUI.Open(this); // Open Manage account page when Setting page is opened
            }
            else
                Close();
        }

        protected override void OnClose()
        {
            gameObject.SetActive(false);
            base.OnClose();
        }
    }
}
