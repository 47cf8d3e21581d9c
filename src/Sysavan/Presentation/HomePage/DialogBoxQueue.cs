/*
 * Holds dialog factories in first-in, first-out order and opens them one at a time, but only when
 * the home page UI shows page index 2 with a GameMenuUI on top of its active root page's stack.
 * Enqueue wraps a factory in a QueuedDialog, and the Start coroutine checks the conditions every
 * frame. Once they hold, it dequeues and opens one entry, then waits for that entry to be disposed
 * before it looks at the queue again. Nothing opens until SetHomePageUI has been given a non-null
 * UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sysavan.Core.Dialogs;
using Sysavan.Presentation.HomePage.Home.GameMenu;
using UnityEngine;

namespace Sysavan.Presentation.HomePage
{
    public class DialogBoxQueue : MonoBehaviour
    {
        private Queue<QueuedDialog> _queue = new Queue<QueuedDialog>();
        private HomePageUI _homePageUI;

        /// <summary>
        /// Returns the entry so the caller can attach onClose. The factory is not invoked here; it
        /// runs only when the coroutine opens the entry.
        /// </summary>
        public QueuedDialog Enqueue(Func<DialogBox> onOpening)
        {
            var queuedDialog = new QueuedDialog(onOpening);
            _queue.Enqueue(queuedDialog);

            return queuedDialog;
        }

        /// <summary>
        /// A null argument is ignored, so any UI set earlier stays in place.
        /// </summary>
        public void SetHomePageUI(HomePageUI homePageUI)
        {
            if (homePageUI == null)
            {
                return;
            }
            _homePageUI = homePageUI;
        }

        /// <summary>
        /// Unity runs an IEnumerator Start as a coroutine, so this loop lives as long as the
        /// component.
        /// </summary>
        public IEnumerator Start()
        {
            while (true)
            {
                if (_queue.Count == 0 || _homePageUI == null)
                {
                    yield return null;
                }
                else if (_homePageUI.pageNavigation.activePageIndex != 2)
                {
                    yield return null;
                }
                else if (_homePageUI.GetActiveRootPage().stack.Peek().GetType() != typeof(GameMenuUI))
                {
                    yield return null;
                }
                else
                {
                    var q = _queue.Dequeue();
                    q.Open();
                    // If onClose is set, nothing here calls Dispose, so that handler must dispose
                    // the entry or the queue stalls on it.
                    yield return new WaitWhile(() => q.disposed == false);
                }
            }
        }
    }

    public class QueuedDialog
    {
        public DialogBox dialogBox { get; private set; }
        public bool disposed { get; private set; }
        public Action<QueuedDialog> onClose;
        private Func<DialogBox> _onOpening;

        public QueuedDialog(Func<DialogBox> onOpening)
        {
            _onOpening = onOpening;
        }

        public void Dispose()
        {
            disposed = true;
        }

        public void Open()
        {
            // onClose is read when the dialog box closes rather than when it opens, so a handler
            // assigned at any point before the close still takes effect.
            _onOpening.Invoke().onClose += (dialogBox) =>
            {
                if (onClose == null)
                    Dispose();
                else
                    onClose.Invoke(this);
            };
        }
    }
}
