/*
 * Checks the residual of a DVL position observation. The reference position is put exactly on the
 * fitted track that DvlCalibration.Fx and Fy compute from the observed displacement, so
 * CalculateResidual with the same alpha, scale and offsets must give zero on both axes.
 */
using System;
using System.Runtime.Serialization;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.DataArchive.VelocityHorizontalCalibration.Models;
using Xunit;

namespace ElleVo.DataArchive.Tests
{
    public class DvlPositionObservationTests
    {
        // A fix lying exactly on the fitted track has no residual on either axis.
        [Fact]
        public void FixOnTheFittedTrackHasNoNorthResidual()
        {
            // Created without its constructor, so only the displacement and reference fields set
            // below are in play.
            var obs = (DvlPositionObservation)FormatterServices.GetUninitializedObject(typeof(DvlPositionObservation));
            obs.ObservedDisplacementE = Length.FromMetres(30);
            obs.ObservedDisplacementN = Length.FromMetres(100);
            var alpha = Angle.FromDegrees(2);
            var x0 = Length.FromMetres(10);
            var y0 = Length.FromMetres(20);
            obs.ReferenceProjected2D = new Projected2D(
                DvlCalibration.Fx(obs.ObservedDisplacementE, obs.ObservedDisplacementN, alpha, 1.02, x0),
                DvlCalibration.Fy(obs.ObservedDisplacementE, obs.ObservedDisplacementN, alpha, 1.02, y0));

            // Same alpha, scale and offsets as were used to place the reference position.
            obs.CalculateResidual(alpha, 1.02, x0, y0);

            Assert.Equal(0.0, obs.ResidualE.Metres, 9);
            Assert.Equal(0.0, obs.ResidualN.Metres, 9);
        }
    }
}
