/*
 * Friends page that holds two sub-pages, user search and friend list, in a page navigation driven
 * by a tab container. Start looks up both sub-page components by index, subscribes to page showing
 * and tab selection, then initializes the tabs. After that, a tab selection navigates to the
 * matching page, and that page's OnActivate refreshes it. OnOpen replays the activation for the
 * current page when the page opens for the first time after the tabs are ready.
 */
using Sysavan.Core.Views.PageNavigations;
using Sysavan.Core.Views.Tabs;
using Sysavan.Presentation.HomePage.Home.Friends.FriendList;
using Sysavan.Presentation.HomePage.Home.Friends.SearchUsers;
using UnityEngine;
using Sysavan.Presentation.Audios;
using Sysavan.Core;

namespace Sysavan.Presentation.HomePage.Home.Friends
{
    public class FriendsUI : Page
    {
        /// <summary>
        /// These indices must match the order of pageNavigation.pages and of the tabs, since the
        /// tab's selectedIndex is passed straight to NavigateToPage.
        /// </summary>
        private const int FriendListUIIndex = 1;
        private const int SearchUsersUIIndex = 0;

        public HomePageUI homePageUI;
        public FriendList.FriendListUI friendListUI
        {
            get;
            private set;
        }

        public bool isFriendListUIActive => pageNavigation.activePageIndex == FriendListUIIndex;

        public bool isSearchUsersUIActive => pageNavigation.activePageIndex == SearchUsersUIIndex;

        public PageNavigation pageNavigation;

        public TabContainer tabContainer;

        public SearchUsersUI searchUsersUI
        {
            get;
            private set;
        }

        private void PageNavigation_OnPageShowing(int activePageIndex)
        {
            print(activePageIndex);
            // Indices other than the two known pages are ignored.
            switch (activePageIndex)
            {
                case SearchUsersUIIndex:
                    {
                        searchUsersUI.OnActivate();
                        break;
                    }
                case FriendListUIIndex:
                    {
                        friendListUI.OnActivate();
                        break;
                    }
            }
        }

        private void Start()
        {
            pageNavigation.onPageShowing += PageNavigation_OnPageShowing;

            friendListUI = pageNavigation.pages[FriendListUIIndex].GetComponent<FriendListUI>();

            searchUsersUI = pageNavigation.pages[SearchUsersUIIndex].GetComponent<SearchUsersUI>();

            tabContainer.onSelect += TabContainer_OnSelect;
            // Subscribing before Initialize lets an initial selection raised there reach
            // TabContainer_OnSelect.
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
                // The click sound plays only for non-initial tab changes whose transition was not
                // skipped.
                if (!transitionSkipped) AudioPlayer.instance.Play("AudioClick");
            }
        }

        public override void OnOpen(bool initial)
        {
            if(initial && tabContainer.initialized)
            {
                PageNavigation_OnPageShowing(pageNavigation.activePageIndex);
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
