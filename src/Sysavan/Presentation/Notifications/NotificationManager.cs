/*
 * Queues notification prefabs and shows them on a canvas one at a time. Static Enqueue calls wrap
 * prefab creation in a QueuedNotification, so nothing is instantiated until the Start coroutine
 * dequeues it. The loop then waits for that entry to be disposed before showing the next one, and
 * it holds back while the home page's round list is playing. One scene instance publishes itself
 * through current in Awake, so every static member needs a live manager.
 */
using Sysavan.Presentation.HomePage;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameStatus = Sysavan.Presentation.HomePage.Home.GameStatus;

namespace Sysavan.Presentation.Notifications
{
    public class NotificationManager : MonoBehaviour
    {
        [System.Serializable]
        public struct NotificationDescriptor
        {
            [Tooltip("Case-insensitive")] public string name;
            [Tooltip("Notification prefab")] public Notification notification;
        }

        /// <summary>
        /// Set in Awake and cleared in OnDestroy; the static members read it without a null check.
        /// </summary>
        public static NotificationManager current
        {
            get;
            private set;
        }

        public static QueuedNotification Enqueue(string name, string text)
        {
            // The lambda defers Get until Show, so the prefab is instantiated only when this entry
            // reaches the front of the queue.
            var queueNotif = new QueuedNotification(() => Get(name).Set(text));
            current._queue.Enqueue(queueNotif);
            return queueNotif;
        }

        public static QueuedNotification Enqueue(NotificationColor notificationColor, string text)
        {
            var queueNotif = new QueuedNotification(() => Get(notificationColor).Set(text));
            current._queue.Enqueue(queueNotif);
            return queueNotif;
        }

        public static Notification Get(string name)
        {
            // Both names are compared lower-cased, so "Warning" finds an entry named "warning";
            // the clone is parented under the canvas.
            var notif = Instantiate(System.Array.Find(current.notifications,
                d => d.name.ToLower() == name.ToLower()).notification, current.canvas.transform).GetComponent<Notification>();
            // Each clone destroys its own GameObject when hidden, so it cannot be shown again
            // after it hides.
            notif.onHide += (Notification notif) =>
            {
                Destroy(notif.gameObject);
            };
            return notif;
        }

        public static Notification Get(NotificationColor notificationColor)
        {
            Notification notification = null;
            switch (notificationColor)
            {
                case NotificationColor.Green:
                    notification = current.greenNotification;
                    break;
                case NotificationColor.Red:
                    notification = current.redNotification;
                    break;
            }
            var notif = Instantiate(notification, current.canvas.transform).GetComponent<Notification>();
            notif.onHide += (Notification notif) =>
            {
                Destroy(notif.gameObject);
            };
            return notif;
        }

        public static void SetHomePageUI(HomePageUI homePageUI)
        {
            // A null argument is ignored and keeps the page set earlier.
            if (homePageUI == null) return;
            current._homePageUI = homePageUI;
        }

        public Canvas canvas;
        public NotificationDescriptor[] notifications;
        public Notification greenNotification, redNotification;

        HomePageUI _homePageUI;
        Queue<QueuedNotification> _queue = new Queue<QueuedNotification>();

        public IEnumerator Start()
        {
            while (true)
            {
                if (_queue.Count == 0)
                {
                    yield return null;
                    continue;
                }

                var roundsListUI = _homePageUI.homeUI.gameMenuUI.gameStatusUI.roundListUI;
                if (roundsListUI && roundsListUI.isPlaying)
                {
                    yield return null;
                    continue;
                }

                var q = _queue.Dequeue();
                q.Show();
                // Blocks the queue until the entry is disposed, which QueuedNotification does on
                // hide unless an onHide handler takes over.
                yield return new WaitWhile(() => !q.disposed);
            }
        }

        void Awake()
        {
            current = this;
        }

        void OnDestroy()
        {
            current = null;
        }
    }
}
