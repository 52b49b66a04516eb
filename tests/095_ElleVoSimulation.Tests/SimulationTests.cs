using System;
using System.Collections.Generic;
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
            var saved = new SimulatedHeadingRotation
            {
                Heading = Angle.FromDegrees(355),
                Peak = Angle.FromDegrees(10),
                Period = TimeSpan.FromSeconds(20)
            }.ToXElement("Simulation");

            var strategy = (SimulatedHeadingRotation)SimulationStrategyFactory.FromElement(saved);
            var received = new List<HeadingObservation>();
            ((DataSource<HeadingObservation>)strategy.DataSource).NewObservation += (s, e) => received.Add(e.Observation);

            strategy.DoSimulation(TimeSpan.Zero);            // 355 + 10 = 365, published as 5
            strategy.DoSimulation(TimeSpan.FromSeconds(10)); // 355 - 10 = 345

            Assert.Equal(2, received.Count);
            Assert.Equal(5.0, received[0].Heading.DecimalDegrees, 6);
            Assert.Equal(345.0, received[1].Heading.DecimalDegrees, 6);
        }

        [Fact]
        public void UnknownSimulationTypeInConfigGivesNoStrategy()
        {
            var element = new SimulatedHeadingRotation().ToXElement("Simulation");
            element.SetAttributeValue("Type", "SimulatedWarpDrive");

            Assert.Null(SimulationStrategyFactory.FromElement(element));
        }
    }
}
