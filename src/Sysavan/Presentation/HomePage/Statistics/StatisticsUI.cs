/*
 * A page with two tabs, history and stats, switched by a PageNavigation that a TabContainer
 * drives. Start takes the HistoryUI and StatsUI from the navigation pages, subscribes to
 * page-showing and tab selection, initializes the tabs and opens the page. Each time a sub-page is
 * showing, the matching child loads its data. Closing closes whatever page sits on top of the
 * stack first.
 */
using Sysavan.Core;
using UnityEngine;
using Sysavan.Core.Views.PageNavigations;
using Sysavan.Core.Views.Tabs;
using Sysavan.Presentation.HomePage.Statistics.Stats;
using Sysavan.Presentation.HomePage.Statistics.History;

namespace Sysavan.Presentation.HomePage.Statistics
{
    public class StatisticsUI : Page
    {
        /// <summary>
        /// These indices must match the order of pageNavigation.pages, which Start reads as
        /// pages[0] and pages[1].
        /// </summary>
        private const int HISTORY_INDEX = 0;

        private const int STATS_INDEX = 1;

        public PageNavigation pageNavigation;

        public TabContainer tabContainer;
        public HistoryUI historyUI
        {
            get;
            private set;
        }
        public bool isHistoryUIActive => pageNavigation.activePageIndex == HISTORY_INDEX;
        public bool isStatsUIActive => pageNavigation.activePageIndex == STATS_INDEX;
        public StatsUI statsUI
        {
            get;
            private set;
        }

        private bool _wasTabContainerInitialized;

        private void InnerPageNavigation_OnPageShowing(int activePageIndex)
        {
            // Logs the index before dispatching.
            print(activePageIndex);
            switch (activePageIndex)
            {
                case HISTORY_INDEX:
                    historyUI.OnActivate();
                    break;
                case STATS_INDEX:
                    statsUI.ShowCurrentUserProfile();
                    break;
            }
        }

        private void PageNavigation_OnPageHide()
        {

        }

        /// <summary>
        /// Reloads the active tab only if the tab container was already initialized when
        /// OnPageShowing recorded it.
        /// </summary>
        private void PageNavigation_OnPageShowed()
        {
            if (!_wasTabContainerInitialized)
            {
                return;
            }

            InnerPageNavigation_OnPageShowing(pageNavigation.activePageIndex);
        }

        /// <summary>
        /// Records the flag that PageNavigation_OnPageShowed checks afterwards.
        /// </summary>
        private void PageNavigation_OnPageShowing()
        {
            _wasTabContainerInitialized = tabContainer.initialized;
        }

        private void Start()
        {
            pageNavigation.onPageShowing += InnerPageNavigation_OnPageShowing;
            // The child references are set before the tabs are initialized and the page is opened,
            // so page-showing events raised from then on find them assigned.
            statsUI = pageNavigation.pages[1].GetComponent<StatsUI>();
            historyUI = pageNavigation.pages[0].GetComponent<HistoryUI>();
            tabContainer.onSelect += TabContainer_OnSelect;
            tabContainer.Initialize();
            Open(null);
        }

        /// <summary>
        /// Maps the tab index straight to a page index and ignores both flags.
        /// </summary>
        private void TabContainer_OnSelect(bool initial, bool transitionSkipped)
        {
            pageNavigation.NavigateToPage(tabContainer.selectedIndex);
        }

        public override void OnOpen(bool initial)
        {

        }

        protected override void CloseQuery()
        {
            // If another page is stacked above this one, that page is closed instead of this one.
            var topPage = stack.Peek() as Page;
            if (topPage == this)
            {
                base.CloseQuery();
                return;
            }

            topPage.Close();
        }

        protected override void OnClose()
        {
            print("Closing");
            base.OnClose();
        }
    }
}
