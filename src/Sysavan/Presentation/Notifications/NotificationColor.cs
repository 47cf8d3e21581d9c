/*
 * Two notification color choices: green and red.
 */
namespace Sysavan.Presentation.Notifications
{
    public enum NotificationColor
    {
        Green,
        Red
    }
}
