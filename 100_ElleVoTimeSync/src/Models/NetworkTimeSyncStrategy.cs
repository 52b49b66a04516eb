/*
 * Converts received network time messages into samples for the shared UtcTimeSync, moving each
 * message's local receipt time back by a configurable latency.
 */
using System;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.TimeSync.Models
{
    internal class NetworkTimeSyncStrategy : UtcTimeSyncStrategy
    {
        public NetworkTimeSyncStrategy(UtcTimeSync utcTimeSync)
            : base(utcTimeSync)
        {
            UtcSyncMethod = UtcSyncMethod.Network;
            MessageLatency = TimeSpan.FromSeconds(0.0d);
            utcTimeSync.SetExpectedUpdateInterval(TimeSpan.FromSeconds(10d));
        }


        public TimeSpan MessageLatency { get; set; }

        public void SetTimeMessage(IMessageUtc utcObservation)
        {
            // Example: a message received at system time 5.000 s gives a sample at 5.000 s with
            // the default zero latency, or at 4.800 s with a 0.2 s latency.
            UtcTimeSync.AddSample(new UtcTimeSample
            {
                SystemTime = utcObservation.SystemTime - this.MessageLatency,
                UtcTime = utcObservation.MessageUtc, 
            });
        }
    }
}
