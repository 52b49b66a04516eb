/*
 * Exercises two calculations that run without WPF: angular acceleration worked out from a stream
 * of filtered angular velocities, and a static target's windowed RMS of its body Z velocity. The
 * Velocity helper builds the body-frame observations that the first test feeds in one by one, with
 * the roll rate always zero.
 */
using System;
using ElleVo.Common.Filters;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.RemoteMotion.Models;
using Xunit;

namespace ElleVo.RemoteMotion.Tests
{
    // The parts of the remote motion calculations that run without WPF: the calculations
    // themselves carry a WPF Color and don't load under Mono.
    public class RemoteMotionTests
    {
        /// <summary>
        /// Pitch and heading rates are in rad/s, and the time is given in seconds since the start.
        /// </summary>
        private static AngularVelocityObservation Velocity(double seconds, double pitch, double heading) =>
            new AngularVelocityObservation(TimeSpan.FromSeconds(seconds), ReferenceFrame.Body,
                AngularVelocity.FromRadiansPerSecond(pitch), AngularVelocity.FromRadiansPerSecond(0), AngularVelocity.FromRadiansPerSecond(heading));

        [Fact]
        public void AngularAccelerationIsTheVelocityChangeOverTimeSkippingSamplesCloserThan40ms()
        {
            var calculation = new AngularAccelerationFromFilteredVelocityCalculation();
            // A one-sample moving average leaves each velocity as it is, so the expected results
            // can be worked straight from the inputs.
            calculation.UpdateFilter(new SMAFilterStrategy(1));

            // The first sample has nothing earlier to difference against, so it gives no result.
            Assert.Null(calculation.Add(Velocity(0, 0, 0)));
            Assert.Null(calculation.Add(Velocity(0.02, 5, 5)));
            // Compared with the 0 s sample, since the 20 ms one is skipped: pitch (0.1 - 0) / 0.1
            // = 1, heading (-0.2 - 0) / 0.1 = -2. The 5 rad/s sample would have given far larger
            // values.
            var result = calculation.Add(Velocity(0.1, 0.1, -0.2));

            Assert.Equal(1.0, result.PitchAcceleration.RadiansPerSecond2, 9);
            Assert.Equal(-2.0, result.HeadingAcceleration.RadiansPerSecond2, 9);
            Assert.Equal(FilterStrategyType.SMA, calculation.GetFilterStrategyType());
        }

        [Fact]
        public void TargetVerticalVelocityRmsKeepsOnlyTheSamplePeriod()
        {
            var target = new StaticTarget(Guid.NewGuid());

            target.UpdateBodyLinearZVelocityRms(TimeSpan.FromSeconds(0), Speed.FromMetersPerSecond(3));
            // RMS of 3 and -4 is sqrt((9 + 16) / 2) = sqrt(12.5), and the period runs from 0 s to
            // 60 s.
            var rms = target.UpdateBodyLinearZVelocityRms(TimeSpan.FromSeconds(60), Speed.FromMetersPerSecond(-4));
            Assert.Equal(Math.Sqrt(12.5), rms.MetresPerSecond, 9);
            Assert.Equal(TimeSpan.FromSeconds(60), target.BodyLinearZVelocityCurrentSamplePeriod);

            // Five minutes is the default period: both earlier samples leave the window.
            rms = target.UpdateBodyLinearZVelocityRms(TimeSpan.FromSeconds(400), Speed.FromMetersPerSecond(1));
            // A 300 s window ending at 400 s starts at 100 s, so only the new sample remains and
            // the RMS is 1.
            Assert.Equal(1.0, rms.MetresPerSecond, 9);
            Assert.Equal(1, target.BodyLinearZVelocityCurrentSampleCount);
        }
    }
}
