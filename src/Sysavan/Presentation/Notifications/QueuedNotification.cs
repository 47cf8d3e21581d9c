/*
 * Defers building a notification until Show, then signals completion through disposed, which
 * NotificationManager polls before showing its next entry.
 */
namespace Sysavan.Presentation.Notifications
{
    public class QueuedNotification
    {
        public bool disposed
        {
            get;
            private set;
        }

        public Notification notification
        {
            get;
            private set;
        }

        public System.Action<QueuedNotification> onHide;
        System.Func<Notification> _notificationFunc;

        public QueuedNotification(System.Func<Notification> notificationFunc)
        {
            _notificationFunc = notificationFunc;
        }

        public void Dispose()
        {
            disposed = true;
        }

        public void Show()
        {
            // When the shown notification hides, disposed is set here only if onHide is unset; a
            // handler replaces that step and must call Dispose itself to release the queue.
            _notificationFunc().Show().onHide += (Notification dialogBox) =>
            {
                if (onHide == null)
                {
                    Dispose();
                    return;
                }
                onHide(this);
            };
        }
    }
}
