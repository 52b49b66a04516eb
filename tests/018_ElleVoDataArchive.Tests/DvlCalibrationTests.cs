using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.DataArchive.VelocityHorizontalCalibration.Models;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.DataArchive.Tests
{
    // DvlCalibration.SetupCalculation and Calculate take grid headings and convergence from the
    // project geodesy, which needs the EPSG database that is not here; these tests cover the
    // velocity reduction that feeds them.
    public class DvlCalibrationTests
    {
        private static readonly TimeSpan Time = new DateTime(2024, 6, 1, 10, 0, 0, DateTimeKind.Utc).SystemFromUtc();

        [Fact]
        public void BodyVelocityIsTurnedByGridHeadingAndMisalignment()
        {
            // 1 m/s along the body's Y axis on a grid heading of 88° with 2° misalignment runs due east.
            var velocity = new VelocityHorizontalObservation(Time, ReferenceFrame.Body, Speed.FromMetersPerSecond(0), Speed.FromMetersPerSecond(1));

            var dvl = new DvlObservation(velocity, Angle.FromDegrees(88), Angle.FromDegrees(2));

            Assert.Equal(1.0, dvl.VelocityE.MetresPerSecond, 9);
            Assert.Equal(0.0, dvl.VelocityN.MetresPerSecond, 9);
            Assert.Equal(0.01, Math.Abs(dvl.SigmaVelocityE.MetresPerSecond), 9);
        }

        [Fact]
        public void VesselFrameVelocityWithoutMisalignmentIsTakenAsEastNorth()
        {
            var velocity = new VelocityHorizontalObservation(Time, ReferenceFrame.Vessel, Speed.FromMetersPerSecond(0.3), Speed.FromMetersPerSecond(1.2));

            var dvl = new DvlObservation(velocity, Angle.FromDegrees(45), Angle.FromDegrees(0));

            Assert.Equal(0.3, dvl.VelocityE.MetresPerSecond, 9);
            Assert.Equal(1.2, dvl.VelocityN.MetresPerSecond, 9);
        }

        // The fitted track: the DVL displacement turned by alpha, scaled and shifted. 100 m
        // straight ahead with a scale of 1.02 and alpha 2° lands 3.56 m east of the line.
        [Fact]
        public void FittedTrackTurnsAndScalesTheDisplacement()
        {
            var east = DvlCalibration.Fx(Length.FromMetres(0), Length.FromMetres(100), Angle.FromDegrees(2), 1.02, Length.FromMetres(0));
            var north = DvlCalibration.Fy(Length.FromMetres(0), Length.FromMetres(100), Angle.FromDegrees(2), 1.02, Length.FromMetres(5));

            Assert.Equal(102 * Math.Sin(Math.PI / 90), east.Metres, 9);
            Assert.Equal(102 * Math.Cos(Math.PI / 90) + 5, north.Metres, 9);
        }
    }
}
