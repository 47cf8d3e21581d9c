/*
 * Turns the raw button of a closed MessageBox into a ButtonType according to the RetryMode, then
 * calls the matching callback followed by onClose. ServiceRunner.Prompt builds one per dialog, and
 * callers assign the callbacks after construction but before the box closes.
 */
using Sysavan.Core.Dialogs;

namespace Sysavan.Presentation.ServiceRunners
{
    /// <summary>
    /// Selects which pair of outcomes a box can produce; the second outcome covers every button
    /// other than the affirmative one.
    /// </summary>
    public enum RetryMode
    {
        NoRetry,
        RetryOrCancel,
        RetryOrQuit
    }

    public enum ButtonType
    {
        OK,
        Cancel,
        Retry,
        Quit,
    }

    public class MessageBoxResult
    {
        public MessageBox messageBox
        {
            get;
            private set;
        }
        public RetryMode retryMode
        {
            get;
            private set;
        }
        /// <summary>
        /// Set inside the close handler before any callback runs, so callbacks can read it; until
        /// the box closes it holds its default, OK.
        /// </summary>
        public ButtonType selectedButton
        {
            get;
            private set;
        }

        /// <summary>
        /// Plain fields, not events: assigning with = replaces an earlier handler, and any left
        /// null is skipped.
        /// </summary>
        public System.Action onOK;
        public System.Action onCancel;
        public System.Action onRetry;
        public System.Action onQuit;
        public System.Action onClose;

        public MessageBoxResult(MessageBox messageBox, RetryMode retryMode)
        {
            this.messageBox = messageBox;
            this.retryMode = retryMode;
            this.messageBox.onClose += (DialogBox msgBox) =>
            {
                // Example: in RetryOrQuit, closing with any button other than Yes yields Quit and
                // calls onQuit, then onClose.
                switch (retryMode)
                {
                    case RetryMode.NoRetry:
                        if (messageBox.selectedButton == MessageBox.Button.Ok)
                        {
                            selectedButton = ButtonType.OK;
                            onOK?.Invoke();
                        }
                        else
                        {
                            selectedButton = ButtonType.Cancel;
                            onCancel?.Invoke();
                        }
                        break;
                    case RetryMode.RetryOrCancel:
                        if (messageBox.selectedButton == MessageBox.Button.Yes)
                        {
                            selectedButton = ButtonType.Retry;
                            onRetry?.Invoke();
                        }
                        else
                        {
                            selectedButton = ButtonType.Cancel;
                            onCancel?.Invoke();
                        }
                        break;
                    case RetryMode.RetryOrQuit:
                        if (messageBox.selectedButton == MessageBox.Button.Yes)
                        {
                            selectedButton = ButtonType.Retry;
                            onRetry?.Invoke();
                        }
                        else
                        {
                            selectedButton = ButtonType.Quit;
                            onQuit?.Invoke();
                        }
                        break;
                    default:
                        break;
                }
                // Runs after the mode-specific callback in every mode.
                onClose?.Invoke();
            };
        }
    }
}
