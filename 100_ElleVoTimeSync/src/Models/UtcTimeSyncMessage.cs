/*
 * A time-sync strategy that takes UTC from data sentences implementing IMessageUtc. Each
 * observation from the selected source becomes a sample whose system time is shifted back by
 * MessageLatency. The source is set through DataSource or WithDataSource, and the observer is
 * loaded in OnLoaded and unloaded in Unload.
 */
using System;
using ElleVo.NavViewCore.Observations;
using ElleVo.Common.Time;

namespace ElleVo.TimeSync.Models
{
    internal class UtcTimeSyncMessage : UtcTimeSyncStrategy
    {
        /// <summary>
        /// These are bounds exposed to callers; the MessageLatency setter does not check them.
        /// </summary>
        public static TimeSpan MinimumLatency = TimeSpan.FromSeconds(0);
        public static TimeSpan MaximumLatency = TimeSpan.FromSeconds(2);

        private DataSentenceObserver<IMessageUtc> observer;

        public UtcTimeSyncMessage(UtcTimeSync utcTimeSync) : base(utcTimeSync)
        {
            UtcSyncMethod = UtcSyncMethod.Message;
            MessageLatency = TimeSpan.FromSeconds(0);
        }

        public TimeSpan MessageLatency { get; set; }
 
        internal DataSource DataSource
        {
            get { return observer?.DataSource; }
            // Each set builds a new observer for the given source, wired to OnNewObservation. The
            // getter returns null until a source has been set.
            set { observer = new DataSentenceObserver<IMessageUtc>(value, OnNewObservation); }
        }

        private void OnNewObservation(object sender, IMessageUtc utcObservation)
        {
            // For example, a sentence received at system time 10.500 s with a latency of 0.200 s
            // gives a SystemTime of 10.300 s, paired with the sentence's MessageUtc.
            UtcTimeSync.AddSample(new UtcTimeSample
            {
                SystemTime = utcObservation.SystemTime - MessageLatency,
                UtcTime = utcObservation.MessageUtc
            });
        }

        public override void OnLoaded()
        {
            observer?.Load();
        }

        public override void Unload()
        {
            observer?.Unload();
        }

        public override void Dispose()
        {
            // Does nothing when no source was set. Clearing observer makes DataSource return null
            // and makes a second Dispose harmless.
            if (observer == null) return;

            observer.Dispose();
            observer = null;
        }
    }

    /// <summary>
    /// Extensions to make the construction of a UtcTimeSyncMessage more fluent.
    /// </summary>
    internal static class FluentExtensions
    {
        /// <summary>
        /// Returns the same instance so it can be chained after the constructor.
        /// </summary>
        public static UtcTimeSyncMessage WithDataSource(this UtcTimeSyncMessage msg, DataSource dataSource)
        {
            msg.DataSource = dataSource;
            return msg;
        }
    }
}
