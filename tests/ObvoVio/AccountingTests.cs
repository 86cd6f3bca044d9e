using System.Threading;
using ObvoVio.Accounting;
using Xunit;

namespace Tests.ObvoVio
{
    /// <summary>
    /// Accounting fetches its name lists on TaskControllers, which each new printer connection
    /// resets while an earlier fetch may still run.
    /// </summary>
    public class AccountingTests
    {
        [Fact]
        public void AFetchStillRunningNeitherReleasesTheNextOneNorBlocksDispose()
        {
            var gates = new[] { new ManualResetEvent(false), new ManualResetEvent(false) };
            int calls = -1;
            var controller = new TaskController(() => gates[Interlocked.Increment(ref calls)].WaitOne(5000) ? 0 : 1, "Fetch");
            controller.Start();
            Assert.True(SpinWait.SpinUntil(() => calls == 0, 5000));
            controller.Reset();
            controller.Start();
            Assert.True(SpinWait.SpinUntil(() => calls == 1, 5000));

            gates[0].Set();
            Assert.False(controller.CompletedEvent.WaitOne(500));

            controller.Dispose();
            gates[1].Set();
        }
    }
}
