/*
 * Aliases share values, e.g. Information and Info are 3, while YesNo, Confirm and Question are 4.
 */
namespace Sysavan.Core.Dialogs
{
    public enum MessageType
    {
        None,
        Ok,
        Message,
        Info,
        Information = Info,
        Question,
        YesNo = Question,
        Confirm = Question,
        Warning,
        WARNING = Warning,
        Error
    }
}
