using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Telladex.Core.Utils;

namespace SolbeNor
{
    /// <summary>
    /// Keeps one entry per running task, keyed by ID; an entry stays until its task completes or is
    /// stopped.
    /// </summary>
    public class AndroidBackgroundHandler : IBackgroundTaskHandler
    {
        /// <summary>
        /// Task ID counter, used to identify task by ID
        /// </summary>
        long _taskIDCounter = 0;

        // waiting list
        private List<KeyValuePair<long, CancellationTokenSource>> _tasks;

        // Instance, there can only be one
        static AndroidBackgroundHandler _instance = new AndroidBackgroundHandler();
        public static AndroidBackgroundHandler Instance {get { return _instance; } }
        AndroidBackgroundHandler()
        {
            _tasks = new List<KeyValuePair<long, CancellationTokenSource>>();
        }

        /// <summary>
        /// Start a background task
        /// </summary>
        /// <param name="workTask">The worker task to run - has to be a task started with TaskCreationOptions.LongRunning</param>
        /// <param name="abortAction">Action for aborting the task.</param>
        public long StartBackgroundTask(Task workTask, Action abortAction)
        {
            // -1 never clashes with a real ID, because IDs start at 0 and only increase.
            if (workTask == null)
                return -1;
            // Taken and counted on in one step, so starts on two threads get two IDs; captured
            // now, so that on completion this task removes its own entry even after the counter
            // has moved on.
            long taskID = Interlocked.Increment(ref _taskIDCounter) - 1;
            async Task NotifiyingTask()
            {
                try
                {
                    // Exceptions from the work task are swallowed, so a failed task ends like a
                    // finished one and its entry is removed.
                    await workTask;
                }
                catch (Exception)
                {
                }
                StopBackgroundTask(taskID);
            }

            var cancelsrc = new CancellationTokenSource();
            // The entry is added before the task starts, so the removal on completion always finds
            // it. The list is used under its lock, as tasks end and remove their entries on pool
            // threads.
            lock (_tasks)
                _tasks.Add(new KeyValuePair<long, CancellationTokenSource>(taskID, cancelsrc));
            Task.Factory.StartNew(NotifiyingTask, cancelsrc.Token);
            // Returns the ID taken above: the first call returns 0, the next 1.
            return taskID;
        }

        /// <summary>
        /// Query if a task is still running
        /// </summary>
        /// <param name="taskID">Task ID.</param>
        public bool IsBackgroundTaskRunning(long taskID)
        {
            // True only while the ID's entry is listed; an unknown or finished ID gives false.
            lock (_tasks)
            {
                if (_tasks.Where((x) => x.Key == taskID).Any())
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Abort a running task
        /// </summary>
        /// <param name="taskID">Task ID.</param>
        public void StopBackgroundTask(long taskID)
        {
            lock (_tasks)
            {
                var t = _tasks.Where((x) => x.Key == taskID);
                if (t.Any())
                {
                    var a = t.First();
                    a.Value.Cancel();
                    _tasks.Remove(a);
                }
            }
        }

    }
}
