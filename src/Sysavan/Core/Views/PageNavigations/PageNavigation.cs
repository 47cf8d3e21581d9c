/*
 * Switches which entry of pages is shown. Awake hides every page and sets both indices to -1. The
 * first NavigateToPage only puts the chosen page under newPageFrame, activates it and raises
 * onPageShowing. Later calls move the current page under oldPageFrame, make the requested page
 * active under newPageFrame, and then either play the optional PageNavigationMotion or call
 * OnEndTransition directly. OnEndTransition disables the old page's Canvas, moves both pages back
 * beside this object and raises onPageShowed. Pages also get SendMessage calls at the hide,
 * showing and showed steps.
 */
using System;
using UnityEngine;

namespace Sysavan.Core.Views.PageNavigations
{
    public class PageNavigation : MonoBehaviour
    {
        private const int NOT_ASSIGNED_PAGE_INDEX = -1;

        public RectTransform newPageFrame;
        public RectTransform oldPageFrame;
        public RectTransform[] pages;


        /// <summary>
        /// An index of -1 means no page has been shown yet, and then this gives null.
        /// </summary>
        public RectTransform activePage => activePageIndex != NOT_ASSIGNED_PAGE_INDEX ? pages[activePageIndex] : null;
        public int activePageIndex { get; private set; }
        public bool isInTransition { get; private set; }
        public PageNavigationMotion motion { get; private set; }
        public int previousPageIndex { get; private set; }


        public event Action<int, int> onPageHide;
        public event Action<int, int> onPageShowed;
        public event Action<int> onPageShowing;


        public void NavigateToPage(int pageIndex)
        {
            // A request for the page already shown does nothing, and a request during a transition
            // is dropped, not queued.
            if (activePageIndex == pageIndex)
            {
                return;
            }

            if (isInTransition)
            {
                return;
            }

            if (activePageIndex == NOT_ASSIGNED_PAGE_INDEX)
            {
                activePageIndex = pageIndex;
                // On the first navigation there is no page to hide, so no motion plays,
                // OnEndTransition is not called, and the page stays under newPageFrame.
                activePage.SetParent(newPageFrame);
                activePage.gameObject.SetActive(true);

                var canvas = activePage.GetComponent<Canvas>();

                if (canvas)
                {
                    canvas.enabled = true;
                }

                onPageShowing?.Invoke(activePageIndex);

            }
            else
            {
                activePage.SetParent(oldPageFrame);

                activePage.SendMessage("PageNavigation_OnPageHide", SendMessageOptions.DontRequireReceiver);

                // Raised before the indices move, so it carries the values from the previous
                // navigation: after showing 0 and then 2, navigating to 1 raises (0, 2).
                onPageHide?.Invoke(previousPageIndex, activePageIndex);

                previousPageIndex = activePageIndex;
                activePageIndex = pageIndex;

                activePage.SetParent(newPageFrame);
                activePage.gameObject.SetActive(true);

                var canvas = activePage.GetComponent<Canvas>();

                if (canvas)
                {
                    canvas.enabled = true;
                }

                activePage.SendMessage("PageNavigation_OnPageShowing", SendMessageOptions.DontRequireReceiver);

                onPageShowing?.Invoke(activePageIndex);


                // If this object is inactive or has no motion, the switch finishes within this
                // call.
                if (isActiveAndEnabled && motion)
                {
                    isInTransition = true;
                    motion.PlayNavigateMotion();
                }
                else
                {
                    OnEndTransition();
                }
            }
        }


        private void Awake()
        {
            motion = GetComponent<PageNavigationMotion>();

            if (motion)
            {
                motion.onEnd = () =>
                {
                    OnEndTransition();
                };
            }

            // -1 is the marker that sends the first NavigateToPage down the branch with no hide
            // step.
            activePageIndex = previousPageIndex = NOT_ASSIGNED_PAGE_INDEX;

            Array.ForEach(pages, p => p.gameObject.SetActive(false));
        }

        private void OnEndTransition()
        {
            isInTransition = false;

            var canvas = pages[previousPageIndex].GetComponent<Canvas>();

            if (canvas)
            {
                canvas.enabled = false;
            }

            // Passing false keeps each page's local position, rotation and scale when it leaves
            // the frame.
            pages[previousPageIndex].SetParent(transform.parent, false);
            activePage.SetParent(transform.parent, false);

            activePage.SendMessage("PageNavigation_OnPageShowed", SendMessageOptions.DontRequireReceiver);
            
            // Arguments are (old page, new page), for example (2, 1) after navigating from 2 to 1.
            onPageShowed?.Invoke(previousPageIndex, activePageIndex);
        }
    }
}
