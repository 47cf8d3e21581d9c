/*
 * Runs service coroutines one at a time through an AsyncTaskQueue and reports failures with modal
 * prompts. Run and its variants enqueue work and may open a shared progress box. The Start
 * coroutine takes the head task, prepares and runs its job, and finishes it, closing the progress
 * box first if one is open for a non-silent task. It then waits until the task is disposed either
 * way before deciding whether to remove it. The Prompt overloads turn messages or failed responses
 * into MessageBoxResult objects.
 */
using Sysavan.Core.Dialogs;
using Sysavan.Services.Infrastructure;
using UnityEngine;

namespace Sysavan.Presentation.ServiceRunners
{
    public class ServiceRunner : MonoBehaviour
    {
        /// <summary>
        /// Raised with the silent flag and the priority on every Run and RunAsLowPriority call, but
        /// not for RunAsPreProcess.
        /// </summary>
        public event System.Action<bool, AsyncTaskPriority> onRunning;

        readonly ErrorMessageResolver _errorMessageResolver = new ErrorMessageResolver();
        readonly AsyncTaskQueue _queue = new AsyncTaskQueue();

        ProgressBox _currentProgressBox;

        public MessageBoxResult Prompt(string msg, RetryMode mode = RetryMode.NoRetry, MessageType messageType = MessageType.Ok)
        {
            msg = SuffixRetryText(msg, mode);
            var buttonCount = mode == RetryMode.NoRetry ? 9 : 14;
            var messageBox = DialogBoxManager.Get<MessageBox>()
                .Open("خطا", msg, buttonCount, messageType);
            return new MessageBoxResult(messageBox, mode);
        }

        public MessageBoxResult Prompt(ServiceResponse response, RetryMode retryModeOnError = RetryMode.NoRetry)
        {
            var message = SuffixRetryText(_errorMessageResolver.Resolve(response), retryModeOnError);
            var buttonCount = retryModeOnError == RetryMode.NoRetry ? 9 : 14;
            var messageBox = DialogBoxManager.Get<MessageBox>()
                .Open("خطا", message, buttonCount, MessageType.Ok);
            return new MessageBoxResult(messageBox, retryModeOnError);
        }

        /// <summary>
        /// The progress argument is forwarded as the task's silent flag; only a high-priority,
        /// non-silent run opens a progress box, and only when none is already open.
        /// </summary>
        public AsyncTask Run(System.Collections.IEnumerator service, bool progress = false, AsyncTaskPriority priority = AsyncTaskPriority.High)
        {
            OnRunning(progress, priority);

            if (priority == AsyncTaskPriority.High && !progress && !_currentProgressBox)
            {
                ShowProgressBox();
            }

            return _queue.Enqueue(service, progress, priority);
        }

        public AsyncTask RunAsLowPriority(System.Func<System.Collections.IEnumerator> job)
        {
            OnRunning(true, AsyncTaskPriority.Low);
            return _queue.Enqueue(job, true, AsyncTaskPriority.Low);
        }

        public AsyncTask RunAsPreProcess(System.Func<System.Collections.IEnumerator> job, bool silentMode, AsyncTaskPriority priority)
        {
            return _queue.Enqueue(job, silentMode, priority);
        }

        void HideProgressBox(System.Action onClose)
        {
            _currentProgressBox.Close().onClose += (DialogBox prgBox) =>
            {
                onClose?.Invoke();
            };
            // Cleared before the close completes, so a new Run can open a fresh box while the old
            // one is still closing.
            _currentProgressBox = null;
        }

        void OnRunning(bool silentMode, AsyncTaskPriority priority)
        {
            onRunning?.Invoke(silentMode, priority);
        }

        ProgressBox ShowProgressBox()
        {
            return _currentProgressBox = DialogBoxManager.Get<ProgressBox>("Progressbox").Open() as ProgressBox;
        }

        System.Collections.IEnumerator Start()
        {
            while (true)
            {
                if (_queue.count == 0)
                {
                    yield return null;
                    continue;
                }

                var task = _queue.Peek();
                task.Prepare();
                // Yielding the job's enumerator makes this loop wait until the job completes.
                yield return task.job();

                if (task.silentMode || !_currentProgressBox)
                {
                    task.Finish();
                }
                else
                {
                    HideProgressBox(() =>
                    {
                        task.Finish();
                    });
                }

                // Waits until the task is disposed either way; true removes it, while false leaves
                // it in the queue.
                if (!task.disposed.HasValue)
                {
                    yield return new WaitUntil(() => task.disposed.HasValue);
                }
                if (task.disposed.Value)
                {
                    _queue.Remove(task);
                }
            }
    }

        /// <summary>
        /// Example: with RetryOrCancel, the message gets a newline and a fixed retry question
        /// appended.
        /// </summary>
        string SuffixRetryText(string message, RetryMode retryMode)
        {
            if (retryMode == RetryMode.NoRetry)
                return message;
            else
                return message + "\nتلاش مجدد؟";
        }
    }
}
