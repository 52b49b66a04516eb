/*
 * Checks simulation strategies by stepping them with DoSimulation and collecting what they
 * publish. Strategies come from saved XML through the factory, from a type name, or by reflection
 * for types the tests cannot name. Each stepping test subscribes to the data source, cast to the
 * DataSource of its observation type, before the first step, so every published observation is
 * caught. The TimeSpan passed to DoSimulation is read as elapsed time: at 1 m/s, steps at 1 s and
 * then 3 s give 0 m and then 2 m. Tests that change the culture put it back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.Simulation.Models;
using Xunit;

namespace ElleVo.Simulation.Tests
{
    public class SimulationTests
    {
        // The position simulations (route follow, trajectory, circle) step through Geodesy.Instance
        // (the geodetic database and Ellipsoid, which needs PresentationCore): not available under
        // Mono. The heading simulation is stepped instead, as the module loads it from its file.
        [Fact]
        public void HeadingSimulationLoadedFromConfigPublishesSwingForTimeStep()
        {
            // The strategy is saved to XML and read back, so the test covers the configuration
            // path rather than the object as it was built.
            var saved = new SimulatedHeadingRotation
            {
                Heading = Angle.FromDegrees(355),
                Peak = Angle.FromDegrees(10),
                Period = TimeSpan.FromSeconds(20)
            }.ToXElement("Simulation");

            // The cast holds because the factory picks the type from the element's Type attribute.
            var strategy = (SimulatedHeadingRotation)SimulationStrategyFactory.FromElement(saved);
            var received = new List<HeadingObservation>();
            ((DataSource<HeadingObservation>)strategy.DataSource).NewObservation += (s, e) => received.Add(e.Observation);

            strategy.DoSimulation(TimeSpan.Zero);            // 355 + 10 = 365, published as 5
            // Ten seconds is half the 20 s period, so the swing has gone from +10° at the start to
            // -10°.
            strategy.DoSimulation(TimeSpan.FromSeconds(10)); // 355 - 10 = 345

            Assert.Equal(2, received.Count);
            Assert.Equal(5.0, received[0].Heading.DecimalDegrees, 6);
            Assert.Equal(345.0, received[1].Heading.DecimalDegrees, 6);
        }

        [Fact]
        public void UnknownSimulationTypeInConfigGivesNoStrategy()
        {
            // Only the Type attribute of an otherwise valid saved element is changed, so a null
            // result can come only from the unknown type name.
            var element = new SimulatedHeadingRotation().ToXElement("Simulation");
            element.SetAttributeValue("Type", "SimulatedWarpDrive");

            Assert.Null(SimulationStrategyFactory.FromElement(element));
        }

        /// <summary>
        /// Builds a saved element by hand for strategy types that have no instance here to save;
        /// each call gets a new Id, and the content becomes child elements.
        /// </summary>
        private static XElement Saved(string type, params object[] content) =>
            new XElement("Simulation", new XAttribute("Type", type), new XAttribute("Id", Guid.NewGuid()), content);

        [Fact]
        public void AutoPayoutStartsFromTheFirstStepInsteadOfJumping()
        {
            // With Rate at 1 m/s and AutoPayout on, the step at 1 s publishes 0 m and the step at
            // 3 s publishes 2 m: the 2 s since the first step, not 3 m from time zero.
            var strategy = SimulationStrategyFactory.FromElement(Saved("SimulatedDistance",
                Speed.FromMetersPerSecond(1).ToXElement("Rate"), new XElement("AutoPayout", true)));
            var received = new List<DistanceObservation>();
            ((DataSource<DistanceObservation>)strategy.DataSource).NewObservation += (s, e) => received.Add(e.Observation);

            strategy.DoSimulation(TimeSpan.FromSeconds(1));
            strategy.DoSimulation(TimeSpan.FromSeconds(3));

            Assert.Equal(0.0, received[0].Distance.Metres, 6);
            Assert.Equal(2.0, received[1].Distance.Metres, 6);
        }

        [Fact]
        public void AutoAscendAfterElapsedTimeRestartsDoesNotJumpBack()
        {
            var strategy = SimulationStrategyFactory.FromElement(Saved("SimulatedPressure",
                Pressure.FromKiloPascals(100).ToXElement("Pressure"), new XElement("Rate", 1.0), new XElement("AutoAscend", true)));
            var received = new List<PressureObservation>();
            ((DataSource<PressureObservation>)strategy.DataSource).NewObservation += (s, e) => received.Add(e.Observation);

            strategy.DoSimulation(TimeSpan.FromSeconds(100));
            // The assertion expects the second value 1.0 above the first in display units, rather
            // than a value worked out again from the smaller elapsed time.
            strategy.DoSimulation(TimeSpan.FromSeconds(1)); // elapsed time restarts after a reload

            Assert.Equal(received[0].Pressure.DisplayPressureValue + 1.0, received[1].Pressure.DisplayPressureValue, 6);
        }

        [Fact]
        public void RateChangeAfterUnloadDoesNotThrow()
        {
            // The source is loaded and then unloaded before Interval changes, so the setter runs
            // on a strategy whose source is no longer loaded; the test passes if the setter
            // doesn't throw and keeps the value.
            var strategy = new SimulatedHeadingRotation();
            var source = new SimulatedObservationSource(strategy);
            source.OnLoaded();
            source.Unload();

            strategy.Interval = TimeSpan.FromSeconds(2);

            Assert.Equal(TimeSpan.FromSeconds(2), strategy.Interval);
        }

        [Fact]
        public void CoordinatePickedBeforeTheRouteIsTrackedIsIgnored()
        {
            // The strategy comes from its type name, so no route is tracked; the test asserts only
            // that Process returns without throwing.
            var strategy = (IAcceptCoordinates)SimulationStrategyFactory.Create("SimulatedGeographic2DRouteFollow");

            strategy.Process(new Projected2D(Length.FromMetres(500000), Length.FromMetres(6000000)));
        }

        [Fact]
        public void LookupRowIsReadWithPeriodDecimalsUnderACommaCulture()
        {
            // Lookup is reached by reflection through the factory's assembly, and Parse is invoked
            // as a static method with a null target.
            var parse = typeof(SimulationStrategyFactory).Assembly.GetType("ElleVo.Simulation.Models.Lookup").GetMethod("Parse");
            // Forty-nine fields of 1.5 with field 3 set to a word; under de-DE the comma is the
            // decimal separator, so a parse that used the current culture would not read 1.5.
            var fields = Enumerable.Repeat("1.5", 49).ToArray();
            fields[3] = "Normal";
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var lookup = parse.Invoke(null, new object[] { string.Join(",", fields) });

                // Layback is one of the 1.5 fields and must come back as 1.5 m.
                Assert.Equal(1.5, ((Length)lookup.GetType().GetProperty("Layback").GetValue(lookup)).Metres, 9);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        // At the start of its cycle, without noise, the scan centre sits one semi-major axis
        // (1 ft) along X from the configured centre.
        [Fact]
        public void ScanStepSetsTheCurrentCentreOnItsEllipse()
        {
            var type = typeof(SimulationStrategyFactory).Assembly.GetType("ElleVo.Simulation.Models.SimulatedScan");
            // The scan is created with only a Guid, and only CenterX is set, so the Y of the
            // centre stays at its default of 0.
            var scan = (SimulationStrategyBase)Activator.CreateInstance(type, Guid.NewGuid());
            type.GetProperty("CenterX").SetValue(scan, Length.FromMetres(2));

            scan.DoSimulation(TimeSpan.Zero);

            var centre = type.GetProperty("CurrentCenter").GetValue(scan);
            // 2 m from CenterX plus 0.3048 m, which is one foot, gives 2.3048.
            Assert.Equal(2.3048, (double)centre.GetType().GetProperty("X").GetValue(centre), 9);
            Assert.Equal(0.0, (double)centre.GetType().GetProperty("Y").GetValue(centre), 9);
        }
    }
}
