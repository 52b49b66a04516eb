/*
 * Checks how archived and interpolated observations answer time queries. An archive stores
 * published readings, interpolates between them, and follows neighbour rules outside its range.
 * InterpolatedObservationProvider keeps readings in a queue and steps forward through consecutive
 * pairs as query times grow. It ignores out-of-order readings and needs at least two readings to
 * start.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.NavViewCore.Tests
{
    public class InterpolationTests
    {
        private static TimeSpan S(double seconds) => TimeSpan.FromSeconds(seconds);

        [Fact]
        public void ArchiveGivesTheValueBetweenTwoTimedObservations()
        {
            var root = new DataSource(new UniqueName("Vessel", Guid.NewGuid()));
            var archive = root.AddArchiveChild<DistanceObservation>("Altimeter");
            archive.Publish(new DistanceObservation(S(10), Length.FromMetres(2.0)));
            archive.Publish(new DistanceObservation(S(14), Length.FromMetres(6.0)));

            // A quarter of the way from 10 s to 14 s: 2 + 0.25 * (6 - 2) = 3 m.
            var at11 = archive.GetObservation(S(11));

            // The interpolated observation is stamped with the query time, not with either
            // sample's time.
            Assert.Equal(S(11), at11.SystemTime);
            Assert.Equal(3.0, at11.Distance.Metres, 9);
        }

        [Fact]
        public void ArchiveOutsideItsSamplesKeepsToTheNeighbourRules()
        {
            var archive = new ArchiveDataSource<DoubleObservation>(new UniqueName("Depth", Guid.NewGuid()), 5);
            // An empty archive has nothing to return.
            Assert.Null(archive.GetObservation(S(1)));

            var now = TimeController.SystemNow;
            var first = new DoubleObservation(now, 1.0);
            var last = new DoubleObservation(now + S(2), 3.0);
            archive.Publish(first);
            archive.Publish(last);

            // With no time the newest sample is returned. A query at a sample's exact time returns
            // that same object, not an interpolated copy.
            Assert.Same(last, archive.GetObservation());
            Assert.Same(first, archive.GetObservation(now));
            // After the newest sample: the newest one, whatever its age, unless it is older than maxAge.
            Assert.Same(last, archive.GetObservation(now + S(10)));
            // Before the oldest sample only with a maxAge that the sample is within.
            Assert.Null(archive.GetObservation(now - S(10)));
            // A one-hour maxAge covers the ten-second gap, so the oldest sample is returned.
            Assert.Same(first, archive.GetObservation(now - S(10), TimeSpan.FromHours(1)));
        }

        [Fact]
        public void ProviderWalksForwardThroughReadingsAndRefusesQueriesBeforeThem()
        {
            var provider = new InterpolatedObservationProvider<DoubleObservation>();
            provider.Add(new DoubleObservation(S(0), 0.0));
            provider.Add(new DoubleObservation(S(10), 10.0));
            provider.Add(new DoubleObservation(S(20), 30.0));

            // Between 0 s and 10 s: 0 + 0.5 * (10 - 0) = 5.
            Assert.Equal(5.0, provider.InterpolateValue(S(5)).Value, 9);
            // Past the second reading it moves on to the 10 s..20 s pair: 10 + 0.5 * 20 = 20.
            Assert.Equal(20.0, provider.InterpolateValue(S(15)).Value, 9);
            // This provider is built from a queue rather than filled by Add. A query before its
            // first reading, at 3 s, gives null.
            Assert.Null(new InterpolatedObservationProvider<DoubleObservation>(
                new Queue<DoubleObservation>(new[] { new DoubleObservation(S(3), 1.0), new DoubleObservation(S(4), 2.0) }))
                .InterpolateValue(S(2)));
        }

        [Fact]
        public void ProviderIgnoresAnOlderReadingAndGivesNothingPastItsNewest()
        {
            var provider = new InterpolatedObservationProvider<DoubleObservation>();
            provider.Add(new DoubleObservation(S(0), 0.0));
            provider.Add(new DoubleObservation(S(10), 10.0));
            // This reading is older than the newest, so it is ignored and the current time stays
            // at 10 s.
            provider.Add(new DoubleObservation(S(5), 99.0));

            Assert.Equal(S(10), provider.CurrentSystemTime);
            // 15 s lies past the newest reading, at 10 s, so there is no pair to interpolate and
            // the result is null.
            Assert.Null(provider.InterpolateValue(S(15)));
        }

        [Fact]
        public void ProviderNeedsAtLeastTwoReadings()
        {
            // A single reading cannot form a pair, so the constructor throws.
            Assert.Throws<ArgumentException>(() => new InterpolatedObservationProvider<DoubleObservation>(
                new Queue<DoubleObservation>(new[] { new DoubleObservation(S(1), 1.0) })));
        }
    }
}
