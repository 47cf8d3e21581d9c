/*
 * Checks the home screen after a fresh game. The HomePageUI hierarchy dump must list the header,
 * five bottom buttons and five root pages. Each bottom button must then make its page the active
 * root page once page and button transitions end.
 */
using Sysavan.Presentation.HomePage;
using Sysavan.Presentation.HomePage.Groups;
using Sysavan.Presentation.HomePage.Home;
using Sysavan.Presentation.HomePage.Settings;
using Sysavan.Presentation.HomePage.Shops;
using Sysavan.Presentation.HomePage.Statistics;
using Xunit;

namespace Sysavan.Tests
{
    // Scene 2: a logged-in player reaches the home screen; its bottom buttons switch the five root pages.
    [Collection("PersistentDataPath")]
    public class HomeSceneTests
    {
        [Fact]
        public void LoggedInPlayerReachesHomeAndTheBottomButtonsSwitchTheFiveTabs()
        {
            using var p = new Player();
            p.NewGame();
            Assert.True(p.Until(() => HomePageUI.current && HomePageUI.current.homeUI.gameMenuUI.isOpen
                && HomePageUI.current.bottomNavigation.canvasGroup.blocksRaycasts));

            var home = HomePageUI.current;
            Assert.Same(home.homeUI, home.GetActiveRootPage());
            var shown = p.Type("show HomePageUI");
            // Each name must begin a line of the show output after spaces, optionally marked
            // (inactive), followed by its component type in brackets.
            foreach (var (name, component) in new[] { ("header", "Header"), ("shop", "BottomNavigationButton"),
                         ("statistics", "BottomNavigationButton"), ("home", "BottomNavigationButton"), ("group", "BottomNavigationButton"),
                         ("settings", "BottomNavigationButton"), ("shopUI", "ShopUI"), ("statisticsUI", "StatisticsUI"),
                         ("homeUI", "HomeUI"), ("groupContainerUI", "GroupContainerUI"), ("settingsUI", "SettingsUI") })
                Assert.Matches($@"\n *{name}( \(inactive\))? \[{component}", shown);

            // Home is visited last, returning to the starting page.
            foreach (var (button, page) in new[] { ("shop", typeof(ShopUI)), ("statistics", typeof(StatisticsUI)),
                         ("group", typeof(GroupContainerUI)), ("settings", typeof(SettingsUI)), ("home", typeof(HomeUI)) })
            {
                Assert.DoesNotContain("error", p.Type($"click HomePageUI/bottomNavigation/{button}"));
                Assert.True(p.Until(() => home.GetActiveRootPage()?.GetType() == page
                    && !home.pageNavigation.isInTransition && !home.bottomNavigation.selected.inTransition));
                Assert.True(home.GetActiveRootPage().isOpen && home.GetActiveRootPage().gameObject.activeInHierarchy);
            }

            // This player belongs to no group, so the group container ends on its browse page.
            Assert.True(p.Until(() => home.groupContainerUI.browseGroupUI.isOpen));
            // The shop page must show the same coin amount as the header.
            Assert.Contains($"coinsText [TextMeshProUGUI] text=\"{home.header.coinsButton.amountText.text}\"", p.Type("show HomePageUI/shopUI"));
        }
    }
}
