/*
 * Hosts the group-browsing page, whose tab container switches between a group editor and a group
 * search through a page navigation. Start forwards the join and another-group events of both
 * sub-pages to this page's own events, listens for page changes, and initializes the tabs last. A
 * tab selection navigates to its page, and the page-showing handler then activates that sub-page.
 * The tabs and navigation are hidden while the search page shows a group profile, and a first
 * opening steers the page to the search tab.
 */
using Sysavan.Core;
using Sysavan.Core.Views;
using Sysavan.Core.Views.PageNavigations;
using Sysavan.Core.Views.Tabs;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.HomePage.Groups.Browse.Editor;
using Sysavan.Presentation.HomePage.Groups.Browse.Search;
using System;
using UnityEngine;

namespace Sysavan.Presentation.HomePage.Groups.Browse
{
    public class BrowseGroupUI : Page
    {
        public event Action onJoinedGroup;
        public event Action onYouAreInAnotherGroup;

        public PageNavigation pageNavigation;
        public RectTransform pageNavigationContainer;

        public TabContainer tabContainer;

        public GroupEditorUI groupEditorUI { get; private set; }
        public bool isGroupEditorUIActive => pageNavigation.activePageIndex == 0;
        public bool isSearchGroupUIActive => pageNavigation.activePageIndex == 1;
        public SearchGroupUI searchGroupUI { get; private set; }

        /// <summary>
        /// Each index serves as both a sub-page position in pageNavigation.pages and a tab
        /// position, so tab order and page order must agree, because the selected tab index goes
        /// straight to NavigateToPage.
        /// </summary>
        private const int GroupEditorUIIndex = 0;
        private const int SearchGroupUIIndex = 1;

        private void Hide()
        {
            tabContainer.gameObject.SetActive(false);
            pageNavigationContainer.gameObject.SetActive(false);
        }

        private void PageNavigation_OnPageShowing(int activePageIndex)
        {
            switch (activePageIndex)
            {
                case GroupEditorUIIndex:
                    groupEditorUI.OnActivate();
                    break;

                case SearchGroupUIIndex:
                    // The search page gets its parent set again every time it is shown, before
                    // OnActivate runs; any index other than the two sub-pages is ignored.
                    searchGroupUI.SetParentPage(this);
                    searchGroupUI.OnActivate();
                    break;
            }
        }

        private void SearchGroupUI_OnGroupProfile(bool opened)
        {
            if (opened)
            {
                Hide();
            }
            else
            {
                Show();
            }
        }

        private void Show()
        {
            tabContainer.gameObject.SetActive(true);
            pageNavigationContainer.gameObject.SetActive(true);
        }

        private void Start()
        {
            pageNavigation.onPageShowing += PageNavigation_OnPageShowing;

            searchGroupUI = pageNavigation.pages[SearchGroupUIIndex].GetComponent<SearchGroupUI>();
            // These += lines copy whatever delegates are subscribed to this page's events when
            // Start runs, so subscribers must attach before Start for their handlers to be
            // forwarded.
            searchGroupUI.onJoinedGroup += onJoinedGroup;
            searchGroupUI.onYouAreInAnotherGroup += onYouAreInAnotherGroup;
            searchGroupUI.onGroupProfile += SearchGroupUI_OnGroupProfile;

            groupEditorUI = pageNavigation.pages[GroupEditorUIIndex].GetComponent<GroupEditorUI>();
            groupEditorUI.onCreatedGroup += onJoinedGroup;
            groupEditorUI.onYouAreInAnotherGroup += onYouAreInAnotherGroup;

            tabContainer.onSelect += TabContainer_OnSelect;
            // Initialize runs after onSelect is attached, so any selection it raises already
            // reaches TabContainer_OnSelect.
            tabContainer.Initialize();
        }

        private void TabContainer_OnSelect(bool initial, bool transitionSkipped)
        {
            if (initial)
            {
                pageNavigation.NavigateToPage(tabContainer.selectedIndex);
            }
            else
            {
                pageNavigation.NavigateToPage(tabContainer.selectedIndex);
                // Both branches navigate the same way; the click sound plays only for a
                // non-initial selection whose transition was not skipped.
                if (!transitionSkipped)
                {
                    AudioPlayer.instance.Play("AudioClick");
                }
            }
        }

        public override void OnOpen(bool initial)
        {
            if (initial)
            {
                Show();

                if (tabContainer.initialized)
                {
                    // When the search tab is already selected, the page-showing handler is rerun
                    // directly so the search page activates again; otherwise the search tab is
                    // selected. Before Start has initialized the tabs, nothing is selected here.
                    if (tabContainer.selectedIndex == SearchGroupUIIndex)
                    {
                        PageNavigation_OnPageShowing(pageNavigation.activePageIndex);
                    }
                    else
                    {
                        tabContainer.Select(SearchGroupUIIndex, true);
                    }
                }
            }

            gameObject.SetActive(true);
        }

        protected override void CloseQuery()
        {
            base.CloseQuery();
        }

        protected override void OnClose()
        {
            gameObject.SetActive(false);
            base.OnClose();
        }
    }
}
