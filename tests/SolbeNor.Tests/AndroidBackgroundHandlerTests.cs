/*
 * Starts 20000 already-completed tasks on the shared handler and queries each id as soon as it
 * starts. The test then requires that within ten seconds no id is reported running any more.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace SolbeNor.Tests
{
    public class AndroidBackgroundHandlerTests
    {
        [Fact]
        public void TasksThatEndOnThePoolWhileOthersStartAndAreQueriedAllEndTheirEntries()
        {
            var handler = AndroidBackgroundHandler.Instance;
            var ids = new List<long>();
            for (int i = 0; i < 20000; i++)
            {
                long id = handler.StartBackgroundTask(Task.CompletedTask, () => { });
                handler.IsBackgroundTaskRunning(id);
                ids.Add(id);
            }

            Assert.True(SpinWait.SpinUntil(() => !ids.Any(handler.IsBackgroundTaskRunning), 10000));
        }
    }
}
