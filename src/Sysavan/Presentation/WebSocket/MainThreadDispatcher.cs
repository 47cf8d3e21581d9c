/*
 * Lets any thread queue actions that run on Unity's main thread in Update. At most
 * maxDispatchPerUpdate actions run per frame, and any left over wait in the queue for later
 * frames.
 */
using System;
using System.Collections.Concurrent;
using UnityEngine;
using Zenject;

namespace Sysavan.Presentation.WebSocket
{
	public class MainThreadDispatcher : MonoBehaviour
	{
		public int maxDispatchPerUpdate = 50; // Prevent frame drops
		private readonly ConcurrentQueue<Action> _queue = new ConcurrentQueue<Action>();

		public void Enqueue(Action action)
		{
			_queue.Enqueue(action);
		}

		private void Update()
		{
			// Count is checked after each action, so with 50 the loop stops right after the 50th;
			// a limit of 0 or less still runs one action per frame.
			var count = 1;
			while (_queue.TryDequeue(out var action))
			{
				action?.Invoke();
				if (++count > maxDispatchPerUpdate) break;
			}
		}
	}
}
