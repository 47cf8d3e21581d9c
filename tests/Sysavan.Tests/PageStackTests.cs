/*
 * Checks that a page opened under a parent shares the parent's stack, and that closing the root
 * closes its top child first. RootPage records the initial flag of each OnOpen call. Its
 * CloseQuery closes whichever page heads the stack, and closes itself only when it is the head.
 * ChildPage turns its GameObject on only on its initial open and turns it off on close. The test
 * hooks the static per-page open and close events to record stack depth and head at each event. It
 * unhooks them in finally, because static handlers would otherwise outlive the test.
 */
using System.Collections.Generic;
using Sysavan.Core;
using UnityEngine;
using Xunit;

namespace Sysavan.Tests
{
    /// <summary>
    /// Joins the same xUnit collection as the other engine-hosted tests, so these tests run one
    /// after another rather than in parallel.
    /// </summary>
    [Collection("PersistentDataPath")]
    public class PageStackTests
    {
        // A root tab page closes its top child first, as ShopUI, StatisticsUI and GroupContainerUI do.
        class RootPage : Page
        {
            public readonly List<bool> opens = new List<bool>();

            /// <summary>
            /// The first open records true; regaining the head after the child closes records
            /// false, giving { true, false }.
            /// </summary>
            public override void OnOpen(bool initial) => opens.Add(initial);

            protected override void CloseQuery()
            {
                // With the child on top, closing the root only closes the child, so the root stays
                // open until a second Close.
                var top = stack.Peek() as Page;
                if (top == this) base.CloseQuery();
                else top.Close();
            }
        }

        class ChildPage : Page
        {
            public override void OnOpen(bool initial)
            {
                // Only the initial open activates the object; later opens leave its active state
                // alone.
                if (initial) gameObject.SetActive(true);
            }

            protected override void OnClose()
            {
                gameObject.SetActive(false);
                base.OnClose();
            }
        }

        [Fact]
        public void ChildPageOpenedAndClosedUnderRootRaisesEachPageEventsAndMovesTheStack()
        {
            EngineHost.Reset();
            var root = new GameObject("Root").AddComponent<RootPage>();
            var child = new GameObject("Child").AddComponent<ChildPage>();
            // The child starts inactive, so seeing it active proves OnOpen(true) ran.
            child.gameObject.SetActive(false);
            var seen = new List<(string evt, Page page, int depth, IPage head)>();
            void Opened(Page p) => seen.Add(("opened", p, root.stack.depth, root.stack.Peek()));
            // Once the last page closes the depth is 0 and Peek is skipped, so the head is
            // recorded as null.
            void Closed(Page p) => seen.Add(("closed", p, root.stack.depth, root.stack.depth > 0 ? root.stack.Peek() : null));
            Page.onEachPageOpened += Opened;
            Page.onEachPageClosed += Closed;
            try
            {
                root.Open(null);
                Assert.False(root.hasChild);
                child.Open(root);

                Assert.Same(root.stack, child.stack);
                Assert.Same(root, child.parent);
                Assert.True(root.hasChild && child.isHead && !root.isHead && child.gameObject.activeSelf);

                var closed = false;
                child.onClose += () => closed = true;
                // The child is the head here, so this closes only the child.
                root.Close();

                Assert.True(closed && !child.isOpen && !child.gameObject.activeSelf);
                Assert.True(root.isOpen && root.isHead && !root.hasChild);
                Assert.Equal(new[] { true, false }, root.opens);
                // The closed event reports depth 1 with the root as head, so it fires after the
                // child is popped.
                Assert.Equal(new[]
                {
                    ("opened", (Page)root, 1, (IPage)root),
                    ("opened", child, 2, child),
                    ("closed", child, 1, root)
                }, seen);

                // The root now heads the stack, so its base CloseQuery closes it.
                root.Close();
                Assert.False(root.isOpen);
                Assert.Equal(("closed", (Page)root, 0, (IPage)null), seen[3]);
            }
            finally
            {
                Page.onEachPageOpened -= Opened;
                Page.onEachPageClosed -= Closed;
            }
        }
    }
}
