/*
 * Wraps SemaphoreSlim so that waiters are released in arrival order. Each WaitAsync queues its own
 * TaskCompletionSource. When the semaphore grants an entry, the continuation completes the oldest
 * queued waiter rather than the caller's own. Wait blocks on the same path, and Release hands
 * counts back to the semaphore.
 */
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Telladex
{
	public class SemaphoreQueue
	{
		SemaphoreSlim semaphore;
		ConcurrentQueue<TaskCompletionSource<bool>> queue = new ConcurrentQueue<TaskCompletionSource<bool>>();

		public SemaphoreQueue(int initialCount)
		{  
			semaphore = new SemaphoreSlim(initialCount);  
		}
		public SemaphoreQueue(int initialCount, int maxCount)
		{  
			semaphore = new SemaphoreSlim(initialCount, maxCount);  
		}

		public void Wait()
		{
			WaitAsync().Wait();
		}
		public Task WaitAsync()
		{
			TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
			queue.Enqueue(tcs);
			semaphore.WaitAsync().ContinueWith(t =>
				{
					TaskCompletionSource<bool> oldest;
					// The granted slot goes to the head of the queue, which may belong to an
					// earlier caller. Each grant dequeues exactly one waiter, so grants and queued
					// waiters stay paired.
					if (queue.TryDequeue(out oldest))
						oldest.SetResult(true);
				}
			);
			return tcs.Task;
		}
		public void Release(int i)
		{
			// SemaphoreSlim throws SemaphoreFullException if the release would exceed the maximum
			// count.
			semaphore.Release(i);
		}
	}
}
