/*
 * Wraps a coroutine factory with a completion callback and a priority so tasks can be ordered and
 * finished. CompareTo negates the priority comparison, so an ascending sort puts higher priorities
 * first and a null task sorts before any other. Prepare clears disposed to null, and Finish sets
 * it from onFinish's result: false when there is no callback, true when the callback throws.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Sysavan.Presentation.ServiceRunners
{
    public class AsyncTask : IComparable<AsyncTask>
    {
        public Func<IEnumerator> job;
        public Func<bool> onFinish;
        public bool? disposed { get; private set; }
        public AsyncTaskPriority priority;
        public bool silentMode;

        public int CompareTo(AsyncTask other)
        {
            if (other == null)
                return 1;

            return -priority.CompareTo(other.priority);
        }

        public void Finish()
        {
            try
            {
                disposed = onFinish != null && onFinish();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                disposed = true;
            }
        }

        public void Prepare() => disposed = null;
    }
}
