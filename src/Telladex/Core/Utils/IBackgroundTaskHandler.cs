/*
 * The long returned by StartBackgroundTask is the handle later passed to IsBackgroundTaskRunning
 * and StopBackgroundTask.
 */
using System.Threading.Tasks;

namespace Telladex.Core.Utils
{
    public interface IBackgroundTaskHandler
    {
        //Background task
        long StartBackgroundTask(Task workTask, System.Action abortAction);
        bool IsBackgroundTaskRunning(long taskID);
        void StopBackgroundTask(long taskID);
    }
}
