/*
 * Runs UtcTimeSync on network time messages and checks the offset and jitter it derives, that it
 * ignores messages when no source is set, and the GNSS week-and-seconds conversions to UTC.
 * Running sets the method, subscribes to Updated and then calls OnLoaded; Stop undoes this with
 * Unload and OnUnloaded.
 */
using System;
using System.Threading;
using ElleVo.Common.Time;
using ElleVo.TimeSync.Models;
using ElleVo.TimeSync.NetworkService;
using Xunit;

namespace ElleVo.TimeSync.Tests
{
    public class UtcTimeSyncTests
    {
        private static readonly DateTime Utc0 = new DateTime(2026, 12, 13, 12, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The handler is attached before OnLoaded, so an update raised once loading is done is not
        /// missed.
        /// </summary>
        private static UtcTimeSync Running(UtcSyncMethod method, out ManualResetEventSlim updated)
        {
            var sync = new UtcTimeSync();
            sync.Config.Method = method;
            var signal = new ManualResetEventSlim();
            sync.Updated += (s, e) => signal.Set();
            sync.OnLoaded();
            updated = signal;
            return sync;
        }

        private static void Stop(UtcTimeSync sync)
        {
            sync.Unload();
            sync.OnUnloaded();
        }

        [Fact]
        public void NetworkTimeMessagesGiveRobustOffset()
        {
            var sync = Running(UtcSyncMethod.Network, out var updated);
            try
            {
                // Nine messages received 100 s of system time after their UTC stamp, one 10 s late.
                for (int i = 0; i < 10; i++)
                {
                    // For i = 0 to 8 the offset is (Utc0 + i) - (100 + i) s = Utc0 - 100 s; for i
                    // = 9 it is Utc0 - 110 s. The expected exact offset and zero jitter show that
                    // the one late message is left out.
                    var systemTime = TimeSpan.FromSeconds(100 + i) + (i == 9 ? TimeSpan.FromSeconds(10) : TimeSpan.Zero);
                    sync.SetNetworkTimeMessage(new NetworkMessageUtc(systemTime, Utc0.AddSeconds(i), "time"));
                }

                // The update can arrive later, so it is awaited for up to 10 s before the results
                // are read.
                Assert.True(updated.Wait(TimeSpan.FromSeconds(10)));
                Assert.Equal((Utc0 - TimeSpan.FromSeconds(100)).Ticks, sync.SystemToUtcOffset.Ticks);
                Assert.Equal(TimeSpan.Zero, sync.Jitter);
            }
            finally
            {
                Stop(sync);
            }
        }

        [Fact]
        public void MessagesWithoutTimeSourceAreIgnored()
        {
            var sync = Running(UtcSyncMethod.None, out var updated);
            try
            {
                sync.SetNetworkTimeMessage(new NetworkMessageUtc(TimeSpan.FromSeconds(5), Utc0, "time"));

                // With no source the event must not fire; waiting 2 s and timing out shows this.
                Assert.False(updated.Wait(TimeSpan.FromSeconds(2)));
                Assert.Null(sync.Jitter);
                Assert.Equal("Time sync source is not configured", sync.TimeSyncSourceStatus);
            }
            finally
            {
                Stop(sync);
            }
        }

        [Fact]
        public void GnssWeekAndSecondsGiveTheSameUtcInEachTimeSystem()
        {
            // GPS week 2400, 345600 s into the week; Galileo weeks start at GPS week 1024, BeiDou
            // weeks at GPS week 1356 and BDT runs 14 s behind GPS time.
            var expected = new DateTime(2026, 1, 7, 23, 59, 42, DateTimeKind.Utc);

            // Week 2400 plus 345600 s (four days) comes out 18 s before midnight UTC, the GPS–UTC
            // leap-second offset that the expected value holds.
            Assert.Equal(expected, GpsTime.GpsToUtc(2400 * 604800.0 + 345600));
            // 2400 - 1024 = 1376 Galileo weeks.
            Assert.Equal(expected, GalileoTime.GalileoToUtc(1376 * 604800.0 + 345600));
            // 2400 - 1356 = 1044 BeiDou weeks, and 345600 - 14 = 345586 s.
            Assert.Equal(expected, BeiDouTime.BeiDouToUtc(1044 * 604800.0 + 345586));
            // The reverse conversion must give the same BeiDou seconds, to six decimals.
            Assert.Equal(1044 * 604800.0 + 345586, BeiDouTime.UtcToBeiDou(expected), 6);
        }
    }
}
