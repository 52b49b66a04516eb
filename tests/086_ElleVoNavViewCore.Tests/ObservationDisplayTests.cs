/*
 * Covers the path from a typed data source to its subscribers and to a DataMonitor. Its helpers
 * are shared with other test classes through a static import. NewSource makes a source. Item makes
 * a config item that reads Distance in a chosen unit and format. Monitor loads items into a
 * monitor. InCulture runs a call under one culture and then restores the previous one. The tests
 * cover unit conversion, missing data, dropped publishes, a throwing subscriber and duplicate
 * display names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.NavViewCore.Tests
{
    /// <summary>
    /// A data source feeds a data monitor (the display's FormatChain: property source, unit
    /// converter, string formatter), as the program's monitors do.
    /// </summary>
    public class ObservationDisplayTests
    {
        /// <summary>
        /// Each call adds a fresh Guid to the name, so two sources with the same name text are
        /// still distinct.
        /// </summary>
        internal static DataSource<DistanceObservation> NewSource(string name) =>
            new DataSource<DistanceObservation>(new UniqueName(name, Guid.NewGuid()));

        internal static DataMonitorConfigItem Item(string displayName, DataSource source, LengthUnit unit, string format)
        {
            // Unit resets Format, so Format comes after it, as the config editor sets them.
            var item = new DataMonitorConfigItem(Guid.NewGuid()) { DataSource = source };
            // DataSource is set in the initializer before Properties is read here. First throws if
            // no Distance property is listed.
            item.PropertyInfo = item.Properties.First(p => p.Name == nameof(DistanceObservation.Distance));
            item.Unit = unit.GetUnit();
            item.Format = format;
            item.DisplayName = displayName;
            return item;
        }

        internal static DataMonitor Monitor(params DataMonitorConfigItem[] items)
        {
            var monitor = new DataMonitor();
            // Loading two items with the same display name throws ArgumentException, as the last
            // test shows.
            monitor.SetConfig(new DataMonitorConfig(items));
            return monitor;
        }

        internal static T InCulture<T>(string name, Func<T> f)
        {
            // The culture is restored in finally, so an exception from f cannot leave later code
            // under the changed culture.
            var old = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo(name);
            try { return f(); }
            finally { CultureInfo.CurrentCulture = old; }
        }

        [Fact]
        public void PublishedObservationReachesSubscriberAndDisplaysInTheChosenUnit()
        {
            var source = NewSource("Altimeter");
            var received = new List<DistanceObservation>();
            source.NewObservation += (s, e) => received.Add(e.Observation);
            var monitor = Monitor(Item("Range", source, LengthUnit.Foot, "0.00 u"));

            var obs = new DistanceObservation(TimeSpan.FromSeconds(5), Length.FromMetres(3.048));
            source.Publish(obs);

            // The subscriber receives the very object that was published.
            Assert.Same(obs, Assert.Single(received));
            // 3.048 m is exactly 10 international feet.
            Assert.Equal("10.00 ft", InCulture("en-US", () => monitor.GetString("Range")));
            // GetValue gives the bare number in the item's unit, without formatting.
            Assert.Equal(10.0, monitor.GetValue("Range"), 9);
        }

        [Fact]
        public void BeforeAnyObservationAndForUnknownNamesTheMonitorShowsNothingValid()
        {
            var monitor = Monitor(Item("Range", NewSource("Altimeter"), LengthUnit.Metre, "0.00 u"));

            // A known name with no observation yet shows N/A and NaN. An unknown name shows an
            // empty string and NaN.
            Assert.Equal("N/A", monitor.GetString("Range"));
            Assert.True(double.IsNaN(monitor.GetValue("Range")));
            Assert.Equal(string.Empty, monitor.GetString("Nope"));
            Assert.True(double.IsNaN(monitor.GetValue("Nope")));
        }

        [Fact]
        public void NullsAndObservationsPublishedWhileTheParentIsDisabledAreDropped()
        {
            var root = new DataSource(new UniqueName("Vessel", Guid.NewGuid()));
            var child = root.AddChild<DistanceObservation>("Altimeter");
            var received = 0;
            child.NewObservation += (s, e) => received++;

            // A null is dropped, and so is the child's observation while the parent has publishing
            // disabled.
            child.Publish(null);
            root.IsPublishingDisabled = true;
            child.Publish(new DistanceObservation(TimeSpan.FromSeconds(1), Length.FromMetres(1)));
            Assert.Equal(0, received);

            root.IsPublishingDisabled = false;
            // Once the parent is re-enabled, the next publish goes through.
            child.Publish(new DistanceObservation(TimeSpan.FromSeconds(2), Length.FromMetres(1)));
            Assert.Equal(1, received);
        }

        [Fact]
        public void AFailingSubscriberDoesNotStopTheOthers()
        {
            var source = NewSource("Altimeter");
            var reached = false;
            // The throwing handler is added first, so the second handler is reached only if
            // Publish goes on after the exception.
            source.NewObservation += (s, e) => throw new InvalidOperationException("bad handler");
            source.NewObservation += (s, e) => reached = true;

            source.Publish(new DistanceObservation(TimeSpan.FromSeconds(1), Length.FromMetres(1)));

            Assert.True(reached);
        }

        [Fact]
        public void TwoMonitoredSourcesWithTheSameDisplayNameAreRejected()
        {
            Assert.Throws<ArgumentException>(() =>
                Monitor(Item("Range", NewSource("A"), LengthUnit.Metre, "0.00 u"),
                        Item("Range", NewSource("B"), LengthUnit.Metre, "0.00 u")));
        }
    }
}
