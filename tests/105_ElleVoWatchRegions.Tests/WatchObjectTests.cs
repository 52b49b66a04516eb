/*
 * Tests that a watch object raises, keeps, clears and snoozes region alerts as its position moves.
 * Each test builds the object through its non-public constructor with a FedGeometry circle as its
 * provider. It then calls Feed, which replaces the circle and its time, and after each Feed it
 * calls Evaluate, which compares the latest circle against the regions and returns only new or
 * changed alerts. Alerts are tracked across calls by instance, so a cleared or snoozed alert is
 * the same object that was first returned.
 */
using System;
using System.Linq;
using System.Reflection;
using ElleVo.AppCore.Alerts.Models;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.WatchRegions.Models;
using NetTopologySuite.Geometries;
using Xunit;

namespace ElleVo.WatchRegions.Tests
{
    /// <summary>
    /// A watch group checks each of its watch objects against its regions (WatchObject.Evaluate).
    /// WatchGroup and WatchGroupConfig do not load under Mono (the config's region graphics hold
    /// WPF colours), and WatchObject.Create builds its provider through GeometryProviderFactory,
    /// whose providers all project through Geodesy.Instance (the observation one also reaches
    /// RealTimeObservationService, whose text items hold WPF brushes); so the object is built with
    /// the constructor that Create hands the provider to, and fed positions in the working grid.
    /// </summary>
    public class WatchObjectTests
    {
        private const string Sender = "Watch Group";

        /// <summary>
        /// The constructor is found by its exact parameter list. If that signature changes,
        /// GetConstructor returns null and the Invoke call throws NullReferenceException. The
        /// config's 10 m Radius is not what the circle's size comes from; the FedGeometry passed in
        /// sets it.
        /// </summary>
        private static WatchObject NewWatchObject(IGeometryProvider provider, string name = "Ownship") =>
            (WatchObject)typeof(WatchObject)
                .GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null,
                    new[] { typeof(WatchObjectConfig), typeof(AlertType), typeof(IGeometryProvider) }, null)
                .Invoke(new object[]
                {
                    new WatchObjectConfig { Name = name, DataSourceId = Guid.NewGuid(), Radius = Length.FromMetres(10) },
                    AlertType.Entry,
                    provider
                });

        /// <summary>
        /// By default a region is the square from 0 to 100 on both axes. Its DataSourceId is a
        /// fresh Guid, so it never matches the watched object's own source.
        /// </summary>
        private static Region Berth(FedGeometry shape = null, bool enabled = true, Guid? dataSourceId = null) =>
            new Region(new RegionConfig(Guid.NewGuid()) { Name = "Berth", IsEnabled = enabled, DataSourceId = dataSourceId ?? Guid.NewGuid() },
                shape ?? FedGeometry.Square(0, 0, 100));

        [Fact]
        public void EnteringARegionRaisesAnAlertAndLeavingClearsIt()
        {
            var ownship = new FedGeometry(Length.FromMetres(10));
            var watchObject = NewWatchObject(ownship);
            var regions = new[] { Berth() }.ToList();
            var entered = new DateTime(2026, 3, 1, 12, 0, 0, DateTimeKind.Utc);

            // With a 10 m radius, the circle spans easting -60 to -40, wholly outside the square.
            ownship.Feed(-50, 50, entered.AddSeconds(-2));
            Assert.Empty(watchObject.Evaluate(regions, false, Sender, null));
            Assert.False(watchObject.IsTriggered);

            // The circle now spans easting 20 to 40, wholly inside. The alert's UtcTime is this
            // feed's time, not the time of the Evaluate call.
            ownship.Feed(30, 50, entered);
            var alert = Assert.Single(watchObject.Evaluate(regions, false, Sender, null).ToList());
            Assert.Equal("Ownship is inside of Berth", alert.Event);
            Assert.Equal(Sender, alert.Sender);
            Assert.Equal(AlertType.Entry, alert.Type);
            Assert.Equal(entered, alert.UtcTime);
            Assert.False(alert.IsCleared);
            Assert.True(watchObject.IsTriggered);
            Assert.Same(regions[0], Assert.Single(watchObject.TriggeredRegions));

            // Still inside: the open alert is not raised again.
            ownship.Feed(60, 50, entered.AddSeconds(2));
            Assert.Empty(watchObject.Evaluate(regions, false, Sender, null));

            // At easting 200 the object has left. Evaluate hands back the same alert instance, now
            // cleared, with the cleared time taken from this feed.
            ownship.Feed(200, 50, entered.AddSeconds(4));
            Assert.Same(alert, Assert.Single(watchObject.Evaluate(regions, false, Sender, null).ToList()));
            Assert.Equal(entered.AddSeconds(4), alert.UtcTimeCleared);
            Assert.False(watchObject.IsTriggered);
            Assert.Empty(watchObject.TriggeredRegions);
        }

        [Theory]
        // The 10 m circle around the object is wholly inside, partly out, and wholly out of the
        // 100 m square.
        [InlineData(50, false)]
        [InlineData(95, true)]
        [InlineData(150, true)]
        public void WithAlarmOutsideAnObjectNotWhollyInsideRaisesTheAlert(double easting, bool alerted)
        {
            var ownship = new FedGeometry(Length.FromMetres(10));
            var watchObject = NewWatchObject(ownship);
            // The three eastings give circles of 40 to 60, 85 to 105 and 140 to 160 against the
            // square's 0 to 100.
            ownship.Feed(easting, 50, TimeController.UtcNow);

            // The true argument turns on alarm-outside, so the alert text reads "outside of"
            // rather than "inside of".
            var alerts = watchObject.Evaluate(new[] { Berth() }.ToList(), true, Sender, null).ToList();

            Assert.Equal(alerted, alerts.Count == 1);
            if (alerted)
            {
                Assert.Equal("Ownship is outside of Berth", alerts[0].Event);
            }
        }

        [Fact]
        public void DisabledEmptyAndOwnRegionsAreNotChecked()
        {
            var ownship = new FedGeometry(Length.FromMetres(10));
            var watchObject = NewWatchObject(ownship);
            // Position 50,50 lies inside every one of these squares, so any alert here would mean
            // a skipped region had been checked.
            var regions = new[]
            {
                Berth(enabled: false),
                Berth(new FedGeometry(Polygon.Empty)),
                // A region drawn around the watched object itself.
                Berth(dataSourceId: watchObject.Config.DataSourceId),
            }.ToList();

            ownship.Feed(50, 50, TimeController.UtcNow);

            Assert.Empty(watchObject.Evaluate(regions, false, Sender, null));
            Assert.False(watchObject.IsTriggered);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AnAcknowledgedAlertComesBackSnoozedOnReentryWithinTheSnoozeTime(bool acknowledged)
        {
            var snooze = TimeSpan.FromMinutes(10);
            var ownship = new FedGeometry(Length.FromMetres(10));
            var watchObject = NewWatchObject(ownship);
            var regions = new[] { Berth() }.ToList();
            var raised = TimeController.UtcNow;

            ownship.Feed(50, 50, raised);
            var first = watchObject.Evaluate(regions, false, Sender, snooze).Single();
            if (acknowledged)
            {
                first.AckEvent(raised.AddSeconds(1));
            }
            ownship.Feed(200, 50, raised.AddSeconds(2));
            // ToList enumerates the result so the exit is evaluated, and the returned alerts are
            // discarded.
            watchObject.Evaluate(regions, false, Sender, snooze).ToList();
            ownship.Feed(50, 50, raised.AddSeconds(4));
            var again = watchObject.Evaluate(regions, false, Sender, snooze).Single();

            // Only an acknowledged alert is reused on reentry within the 10 minutes. An
            // unacknowledged one comes back as a new instance.
            Assert.Equal(acknowledged, ReferenceEquals(first, again));
            Assert.False(again.IsCleared);
            Assert.Equal(acknowledged, again.Event.StartsWith("Ownship is inside of Berth (Snoozed until "));
        }

        [Fact]
        public void AnObjectWithNoPositionYetStillGivesAnOrigin()
        {
            // The highlight layer reads Origin; with no geometry the object falls back to an empty
            // point, whose centroid has no coordinate.
            var watchObject = NewWatchObject(new FedGeometry(Length.FromMetres(10)));

            // Origin is read before any Feed, while the provider has no prepared geometry yet.
            var origin = watchObject.Origin;

            Assert.Equal(0.0, origin.GetXValue(), 9);
            Assert.Equal(0.0, origin.GetYValue(), 9);
        }

        [Fact]
        public void RemovingATriggeredRegionClearsItsAlert()
        {
            var ownship = new FedGeometry(Length.FromMetres(10));
            var watchObject = NewWatchObject(ownship);
            var regions = new[] { Berth() }.ToList();
            ownship.Feed(50, 50, TimeController.UtcNow);
            var alert = watchObject.Evaluate(regions, false, Sender, null).Single();

            // The region is removed while its alert is still open. The test expects that alert to
            // be cleared and no longer listed by GetAlertEvents.
            watchObject.RemovingRegion(regions[0]);

            Assert.True(alert.IsCleared);
            Assert.Empty(watchObject.GetAlertEvents());
        }
    }
}
