/*
 * Root page of the home screen: it opens itself in Awake and, on that first open, opens the game
 * menu as its child.
 */
using Sysavan.Core;
using Sysavan.Presentation.HomePage.Home.GameMenu;

namespace Sysavan.Presentation.HomePage.Home
{
    public class HomeUI : Page
    {
        public GameMenuUI gameMenuUI;

        public override bool hasChild => stack.depth > 2;

        void Awake()
        {
            Open(null);
        }

        public override void OnOpen(bool initial)
        {
            if (initial)
                gameMenuUI.Open(this);
        }

        protected override void CloseQuery()
        {
            // A close request closes whichever page is on top of the stack, and closes this page
            // only when this page itself is on top.
            var page = stack.Peek() as Page;

            if (page == this)
            {
                base.CloseQuery();
                return;
            }

            page.Close();
        }
    }
}
