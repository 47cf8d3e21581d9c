/*
 * Extra names for MessageBox.Button masks; aliases share values, e.g. OK and Ok are both 1,
 * OkCancel is 1 | 8 = 9 and YesNo is 2 | 4 = 6.
 */
namespace Sysavan.Core.Dialogs
{
    public static class Commands
    {
        /// <summary>
        /// Combined masks show both buttons when passed to MessageBox.Open.
        /// </summary>
        public const int OkCancel = MessageBox.Button.Ok | MessageBox.Button.Cancel;
        public const int YesNo = MessageBox.Button.Yes | MessageBox.Button.No;
    }

    public static class MessageBoxButtons
    {
        public const int OK = MessageBox.Button.Ok;
        public const int Ok = MessageBox.Button.Ok;
        public const int CancelAndOk = Commands.OkCancel;
    }

    public static class MessageBoxButtonsCollection
    {
        public const int YesNo = Commands.YesNo;
    }

    public static class MessageBoxButton
    {
        public const int Button2 = MessageBox.Button.Yes;
    }

    public static class MessageButtons
    {
        public const int Yes = MessageBox.Button.Yes;
    }

    public static class MessageBoxFlags
    {
        public const int Accept = MessageBox.Button.Ok;
    }
}
