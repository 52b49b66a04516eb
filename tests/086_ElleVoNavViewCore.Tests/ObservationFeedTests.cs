/*
 * Exercises separate pieces of the observation pipeline, using the Item helper from
 * ObservationDisplayTests. The pieces are a body observer re-attached after Unload, an archive
 * given a null, removal from a linked list of channel queues, a monitor item losing its source,
 * two decimation strategies, and angular velocity carried in a body state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Channels;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.Aggregator;
using Xunit;
using static ElleVo.NavViewCore.Tests.ObservationDisplayTests;

namespace ElleVo.NavViewCore.Tests
{
    /// <summary>
    /// Observations flowing from sources to observers, archives, queues and monitors.
    /// </summary>
    public class ObservationFeedTests
    {
        [Fact]
        public void BodyObserverReceivesReadingsAgainAfterUnloadAndReassigningTheSameSource()
        {
            var body = new BodyStateDataSource(new UniqueName("ROV", Guid.NewGuid()));
            var received = new List<HeadingObservation>();
            // The observer passes heading observations to this callback once its DataSource is
            // set.
            var observer = new BodyForwardingObserver { HeadingObservationNotification = received.Add };
            observer.DataSource = body;

            // Unload followed by reassigning the same source must subscribe again. Exactly one
            // reading shows it is neither lost nor delivered twice.
            observer.Unload();
            observer.DataSource = body;
            body.PublishObservation(new HeadingObservation(TimeSpan.FromSeconds(1), 90.0));

            Assert.Single(received);
        }

        [Fact]
        public void ArchiveSkipsANullObservationAndKeepsServingLaterOnes()
        {
            var archive = new ArchiveDataSource<HeadingObservation>(new UniqueName("Gyro", Guid.NewGuid()), 5);
            var obs = new HeadingObservation(TimeSpan.FromSeconds(2), 45.0);

            archive.Publish(null);
            archive.Publish(obs);

            Assert.Same(obs, archive.GetObservation(TimeSpan.FromSeconds(2)));
        }

        [Fact]
        public void RemovingAQueueThatIsNotInTheListLeavesTheListUnchanged()
        {
            var listed = new ChannelQueue<int>(Channel.CreateUnbounded<int>());
            ChannelQueue<int> head = null;
            // Combining onto a null head leaves this queue as the head.
            ChannelQueue<int>.Combine(ref head, listed);

            // This queue was never combined, so removing it must leave head as the listed queue.
            ChannelQueue<int>.Remove(ref head, new ChannelQueue<int>(Channel.CreateUnbounded<int>()));

            Assert.Same(listed, head);
        }

        [Fact]
        public void ClearingAMonitorItemSourceClearsItsUnitAndFormat()
        {
            var item = Item("Range", NewSource("Altimeter"), LengthUnit.Metre, "0.00 u");

            // Item had set Unit and Format; clearing the source clears both.
            item.DataSource = null;

            Assert.Null(item.Unit);
            Assert.Null(item.Format);
        }

        [Fact]
        public void DecimationMeasuresFromTheLastKeptSample()
        {
            // Keeps a value only when at least one second has passed since the last kept value,
            // with each value read as seconds: 0 is kept, 0.5 dropped, 1 kept, 1.5 dropped because
            // it is 0.5 s after 1, and 2 kept.
            var byTime = new IntervalDecimationStrategy<double>(TimeSpan.FromSeconds, TimeSpan.FromSeconds(1));
            // Keeps a value when its change from the last kept value passes 0.5. 10.4 is 0.4 from
            // 10 and is dropped. 10.8 is 0.8 from 10 and is kept, whereas measured from 10.4 it
            // would be only 0.4.
            var byValue = new ValueChangedDecimationStrategy<double>(v => v, 0.5);

            Assert.Equal(new[] { 0.0, 1.0, 2.0 }, new[] { 0.0, 0.5, 1.0, 1.5, 2.0 }.Where(byTime.AcceptValue));
            Assert.Equal(new[] { 10.0, 10.8 }, new[] { 10.0, 10.4, 10.8 }.Where(byValue.AcceptValue));
        }

        [Fact]
        public void AngularVelocityIsAbsentUntilSetAndSurvivesACopy()
        {
            var state = new BodyState();
            // A new BodyState has no angular velocity.
            Assert.Null(state.GetAngularVelocity3D());

            var rate = AngularVelocity.FromDegreesPerSecond(2.0);
            state.SetAngularVelocityObservation(new AngularVelocityObservation(TimeSpan.FromSeconds(1), rate, rate, rate));

            // The copy constructor carries the observation over, and HeadingVelocity returns the
            // rate that was set.
            Assert.Equal(rate, new BodyState(state).HeadingVelocity);
        }
    }
}
