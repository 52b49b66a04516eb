using System;
using System.Threading;
using Xunit;

namespace ElleVo.NetworkService.Tests
{
    public class SyncServiceTests
    {
        // After a failed sync the retry waits its back-off (5 s at first); a resync requested
        // meanwhile does not start another sync at once.
        [Fact]
        public void ResyncRequestedDuringTheBackOff_DoesNotSyncAtOnce()
        {
            var syncs = 0;
            using (var sync = new SyncService(() =>
                   {
                       if (Interlocked.Increment(ref syncs) == 1)
                           throw new InvalidOperationException("offline");
                   }))
            {
                sync.ScheduleResync();
                Assert.True(SpinWait.SpinUntil(() => sync.LastMessage == "offline", 5000));
                Thread.Sleep(200);

                sync.ScheduleResync();
                Thread.Sleep(500);

                Assert.Equal(1, syncs);
            }
        }
    }
}
