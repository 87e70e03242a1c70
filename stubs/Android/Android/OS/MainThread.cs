// Stand-in for the Android main (UI) thread and its Looper: where UI work, lifecycle calls, results and broadcasts run.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
	/// <summary>
	/// One thread runs the app's UI messages in order, each at its due time. Until the runtime
	/// host starts it (as the stand-in's own unit use does not), a post runs at once on the
	/// caller's thread.
	/// </summary>
	internal static class MainThread
	{
		sealed class Message
		{
			public long Due;
			public long Seq;
			public Action Action;
			public object Token;
		}

		static readonly object _lock = new object();
		static readonly List<Message> _queue = new List<Message>();
		static readonly System.Diagnostics.Stopwatch _clock = System.Diagnostics.Stopwatch.StartNew();
		static Thread _thread;
		static long _seq;
		static bool _running;

		/// <summary>Called with each exception a message throws (the app's crash); the loop goes on.</summary>
		internal static Action<Exception> Crashed = e => Console.Error.WriteLine(e);

		/// <summary>Called after each message, e.g. for the host to act on what the app asked for.</summary>
		internal static Action AfterMessage;

		public static bool IsStarted { get { return _thread != null; } }

		public static bool IsCurrent { get { return Thread.CurrentThread == _thread; } }

		static long Now { get { return _clock.ElapsedMilliseconds; } }

		/// <summary>Starts the UI thread; awaits on it continue on it, as on Android.</summary>
		public static void Start()
		{
			lock (_lock)
			{
				if (_thread != null)
					return;
				_thread = new Thread(Loop) { IsBackground = true, Name = "main" };
				_thread.Start();
			}
		}

		/// <summary>Queues the action behind the messages already there.</summary>
		public static void Post(Action action)
		{
			PostDelayed(action, 0, null);
		}

		public static void PostDelayed(Action action, long delayMillis, object token)
		{
			if (!IsStarted)
			{
				action();
				return;
			}
			lock (_lock)
			{
				var m = new Message { Due = Now + Math.Max(0, delayMillis), Seq = ++_seq, Action = action, Token = token };
				int i = _queue.FindIndex(q => q.Due > m.Due);
				_queue.Insert(i < 0 ? _queue.Count : i, m);
				Monitor.PulseAll(_lock);
			}
		}

		/// <summary>Drops the queued messages posted with the token.</summary>
		public static void RemoveCallbacks(object token)
		{
			lock (_lock)
				_queue.RemoveAll(m => m.Token == token);
		}

		/// <summary>Runs the action now if on the UI thread (or none is started), else queues it.</summary>
		public static void RunOnUiThread(Action action)
		{
			if (!IsStarted || IsCurrent)
				action();
			else
				Post(action);
		}

		/// <summary>Runs the function on the UI thread and waits for its result; its exception is rethrown here.</summary>
		public static T Invoke<T>(Func<T> func)
		{
			if (!IsStarted || IsCurrent)
				return func();
			T result = default(T);
			Exception error = null;
			using (var done = new ManualResetEventSlim())
			{
				Post(() =>
				{
					try
					{
						result = func();
					}
					catch (Exception e)
					{
						error = e;
					}
					done.Set();
				});
				done.Wait();
			}
			if (error != null)
				throw new AggregateException(error);
			return result;
		}

		public static void Invoke(Action action)
		{
			Invoke<object>(() =>
			{
				action();
				return null;
			});
		}

		static void Loop()
		{
			SynchronizationContext.SetSynchronizationContext(new MainThreadSynchronizationContext());
			while (true)
			{
				Message m;
				lock (_lock)
				{
					while (_queue.Count == 0 || _queue[0].Due > Now)
					{
						_running = false;
						Monitor.PulseAll(_lock);
						int wait = _queue.Count == 0 ? Timeout.Infinite : (int)Math.Max(1, _queue[0].Due - Now);
						Monitor.Wait(_lock, wait);
					}
					m = _queue[0];
					_queue.RemoveAt(0);
					_running = true;
				}
				Run(m.Action);
				var after = AfterMessage;
				if (after != null)
					Run(after);
			}
		}

		static void Run(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Crashed(e);
			}
		}

		/// <summary>Messages due this soon (an animation's end) still count as work to wait for.</summary>
		const int ShortDelayMillis = 1000;

		/// <summary>True while no message runs or is due soon.</summary>
		static bool QueueIdle
		{
			get
			{
				lock (_lock)
					return !_running && (_queue.Count == 0 || _queue[0].Due > Now + ShortDelayMillis);
			}
		}

		/// <summary>Worker threads of the pool that run something (not counting the caller) and work items waiting for one.</summary>
		static int BusyPoolThreads
		{
			get
			{
				ThreadPool.GetMaxThreads(out int max, out int _);
				ThreadPool.GetAvailableThreads(out int available, out int _);
				int busy = max - available - (Thread.CurrentThread.IsThreadPoolThread ? 1 : 0);
				return busy + (int)ThreadPool.PendingWorkItemCount;
			}
		}

		/// <summary>The pool's own load before the app ran (a test runner keeps some threads busy), which the app's idle state may keep.</summary>
		static int _baseline;

		/// <summary>Takes the pool's load now, before the app starts, as the load of an idle app.</summary>
		public static void MarkIdleBaseline()
		{
			_baseline = Math.Max(0, BusyPoolThreads);
		}

		/// <summary>
		/// Waits until the UI thread has nothing due soon and no background work runs (the pool
		/// no busier than before the app started), for the quiet time in a
		/// row, or until the longest wait has passed; false then.
		/// </summary>
		public static bool WaitIdle(int quietMillis, int maxMillis)
		{
			if (IsCurrent)
				throw new InvalidOperationException("WaitIdle on the UI thread");
			long end = Now + maxMillis;
			long quietSince = -1;
			while (Now < end)
			{
				if (QueueIdle && BusyPoolThreads <= _baseline)
				{
					if (quietSince < 0)
						quietSince = Now;
					else if (Now - quietSince >= quietMillis)
						return true;
				}
				else
				{
					quietSince = -1;
				}
				Thread.Sleep(5);
			}
			return false;
		}
	}

	/// <summary>Continuations of awaits started on the UI thread are posted back to it.</summary>
	sealed class MainThreadSynchronizationContext : SynchronizationContext
	{
		public override void Post(SendOrPostCallback d, object state)
		{
			MainThread.Post(() => d(state));
		}

		public override void Send(SendOrPostCallback d, object state)
		{
			MainThread.Invoke(() => d(state));
		}

		public override SynchronizationContext CreateCopy()
		{
			return this;
		}
	}
}
