/*
 * Keeps queued async tasks in a list until Remove is called. Peek sorts them by AsyncTask's
 * default comparison and returns the first one. OrderBy is stable, so equal tasks come out in
 * insertion order. An empty queue makes First throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Sysavan.Presentation.ServiceRunners
{
    public class AsyncTaskQueue
    {
        readonly List<AsyncTask> _tasks = new List<AsyncTask>();

        public int count => _tasks.Count;

        /// <summary>
        /// Wraps one enumerator, so every call of the factory returns that same instance.
        /// </summary>
        public AsyncTask Enqueue(IEnumerator job, bool silentMode, AsyncTaskPriority priority) =>
            Enqueue(() => job, silentMode, priority);

        public AsyncTask Enqueue(Func<IEnumerator> job, bool silentMode, AsyncTaskPriority priority)
        {
            var task = new AsyncTask { job = job, silentMode = silentMode, priority = priority };
            _tasks.Add(task);
            return task;
        }

        public AsyncTask Peek() => _tasks.OrderBy(t => t).First();

        public void Remove(AsyncTask task) => _tasks.Remove(task);
    }
}
