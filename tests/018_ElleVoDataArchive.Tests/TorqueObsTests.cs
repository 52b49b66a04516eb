/*
 * Checks that turning a torque observation with a valid value of 5 Nm but an invalid sigma into
 * its archive row stores 0 for the sigma rather than NaN.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.DataArchive.DataModels;
using ElleVo.NavViewCore.Observations;
using Xunit;
using DataSource = ElleVo.DataArchive.DataModels.DataSource;

namespace ElleVo.DataArchive.Tests
{
    public class TorqueObsTests
    {
        [Fact]
        public void InvalidSigmaIsNotWrittenAsNaN()
        {
            var observation = new TorqueObservation(TimeSpan.FromSeconds(1), new Torque(5, TorqueUnit.Nm), Torque.Invalid);

            var obs = observation.ToObs(new DataSource { Id = 3 });

            Assert.Equal(0, obs.SigmaTorque);
        }
    }
}
