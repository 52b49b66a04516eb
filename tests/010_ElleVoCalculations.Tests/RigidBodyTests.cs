/*
 * Exercises the rigid body's settings and helpers. It covers RigidBodyConfig's static
 * ToXElement/FromXElement round trip and its equality, and EnsureValid's pruning of position
 * sensors. It also covers the angular rate algorithm's heading differencing and the Rotation's
 * sensor-to-body matrix and quaternion after a sequence change. The private static latency
 * correction of the pitch/roll and heading sources is reached by reflection.
 */
using System;
using System.Reflection;
using System.Xml.Linq;
using ElleVo.Calculations.RigidBody.Models;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.Calculations.Tests
{
    // The calculations themselves (ICalculation carries a WPF Color) do not load under Mono; these
    // tests cover the rigid body's configuration and its angular rate algorithm, which do.
    public class RigidBodyTests
    {
        [Fact]
        public void ConfigRoundTripKeepsSensorsAndTheirSettings()
        {
            var config = new RigidBodyConfig { Name = "Vessel" };
            var gps = new Geographic2DSensorConfig { DataSourceId = Guid.NewGuid(), PropagateErrors = false };
            gps.LeverArm.X = Length.FromMetres(1.5);
            gps.Rotation.Z = Angle.FromDegrees(2);
            config.Geographic2DCalculation.Sensors.Add(gps);
            config.ElevationCalculation.Sensors.Add(new ElevationSensorConfig { DataSourceId = Guid.NewGuid(), CMinusO = Length.FromMetres(-0.25) });
            config.HeadingCalculation.Sensors.Add(new HeadingSensorConfig { DataSourceId = Guid.NewGuid(), Latency = TimeSpan.FromMilliseconds(40) });
            config.AngularRateConfig.FilterType = AngularRateFilterType.Ema;

            // Three sensors of different kinds, each with a non-default setting, go through one
            // round trip; the asserts after Equals read PropagateErrors, the lever arm and CMinusO
            // back directly.
            var copy = RigidBodyConfig.FromXElement(RigidBodyConfig.ToXElement(config, "Config"));

            Assert.Equal(config, copy);
            Assert.False(copy.Geographic2DCalculation.Sensors[0].PropagateErrors);
            Assert.Equal(1.5, copy.Geographic2DCalculation.Sensors[0].LeverArm.X.Metres, 6);
            Assert.Equal(-0.25, copy.ElevationCalculation.Sensors[0].CMinusO.Metres, 6);

            // An edited sensor makes the configs differ, so the change is applied on save.
            copy.ElevationCalculation.Sensors[0].CMinusO = Length.FromMetres(0.5);
            Assert.NotEqual(config, copy);
        }

        [Fact]
        public void EnsureValidDropsUnsetAndRepeatedPositionSensors()
        {
            var config = new RigidBodyConfig();
            var id = Guid.NewGuid();
            config.Geographic2DCalculation.Sensors.Add(new Geographic2DSensorConfig());
            config.Geographic2DCalculation.Sensors.Add(new Geographic2DSensorConfig { DataSourceId = id });
            config.Geographic2DCalculation.Sensors.Add(new Geographic2DSensorConfig { DataSourceId = id });

            // The first position sensor has no DataSourceId set and the third repeats the second's
            // id, so a single sensor with that id is left.
            config.EnsureValid();

            Assert.Single(config.Geographic2DCalculation.Sensors);
            Assert.Equal(id, config.Geographic2DCalculation.Sensors[0].DataSourceId);
        }

        [Fact]
        public void AngularRateFoldsHeadingAcrossNorth()
        {
            // With an SMA of length 1 the output matches the raw difference between two headings,
            // which keeps the expected value plain.
            var algorithm = new AngularRateAlgorithm(new AngularRateConfig { FilterType = AngularRateFilterType.Sma, FilterLength = 1 });

            // The first heading has nothing to difference against, so AddObservation returns null.
            Assert.Null(algorithm.AddObservation(new HeadingObservation(TimeSpan.FromSeconds(10), Angle.FromDegrees(350))));
            var rate = algorithm.AddObservation(new HeadingObservation(TimeSpan.FromSeconds(12), Angle.FromDegrees(10)));

            // 350° to 10° is taken as +20° across north rather than −340°, over 12 − 10 = 2 s,
            // giving 10 °/s.
            Assert.Equal(10.0, rate.HeadingVelocity.DegreesPerSecond, 6);
            // The same time twice would divide by zero: the sample is dropped.
            Assert.Null(algorithm.AddObservation(new HeadingObservation(TimeSpan.FromSeconds(12), Angle.FromDegrees(20))));
        }

        [Fact]
        public void RotationMatrixFollowsAChangedSequence()
        {
            var rotation = new Rotation { X = Angle.FromDegrees(10), Y = Angle.FromDegrees(20), Z = Angle.FromDegrees(30) };
            var zyx = rotation.SensorToBodyRotation;
            var zyxQuaternion = rotation.SensorToBodyQuaternion;

            // A sequence picked after the first read must not leave the old matrix in place.
            rotation.RotationSequence = ElleVo.MathEx.RotationSequence.XYZ;
            // A new Rotation copied after the change serves as the reference for the XYZ matrix
            // and quaternion.
            var expected = new Rotation(rotation);

            Assert.True(rotation.SensorToBodyRotation.Equals(expected.SensorToBodyRotation));
            Assert.False(rotation.SensorToBodyRotation.Equals(zyx));
            Assert.Equal(expected.SensorToBodyQuaternion, rotation.SensorToBodyQuaternion);
            Assert.NotEqual(zyxQuaternion, rotation.SensorToBodyQuaternion);
        }

        [Fact]
        public void LatencyIsSubtractedWithoutAMountingRotation()
        {
            // The correction is private and static; the sources themselves need a rigid body
            // calculation, which does not load here.
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
            var latency = TimeSpan.FromMilliseconds(250);

            var pitchRollConfig = new PitchRollSensorConfig { Latency = latency };
            // GetMethod finds ApplyCorrection among the non-public static members, and Invoke gets
            // a null target because the method is static; the arguments are the observation and
            // its sensor config.
            var pitchRoll = (PitchRollObservation)typeof(PitchRollSource).GetMethod("ApplyCorrection", flags).Invoke(null,
                new object[] { new PitchRollObservation(TimeSpan.FromSeconds(10), Angle.FromDegrees(1.5), Angle.FromDegrees(-2)), pitchRollConfig });
            // With 250 ms latency an observation at 10 s moves to 9.75 s, and pitch and roll stay
            // as given because the config sets no rotation.
            Assert.Equal(TimeSpan.FromSeconds(10) - latency, pitchRoll.SystemTime);
            Assert.Equal(1.5, pitchRoll.Pitch.DecimalDegrees, 6);
            Assert.Equal(-2, pitchRoll.Roll.DecimalDegrees, 6);

            var headingConfig = new HeadingSensorConfig { Latency = latency };
            var heading = (HeadingObservation)typeof(HeadingSource).GetMethod("ApplyCorrection", flags).Invoke(null,
                new object[] { new HeadingObservation(TimeSpan.FromSeconds(10), Angle.FromDegrees(45)), headingConfig });
            Assert.Equal(TimeSpan.FromSeconds(10) - latency, heading.SystemTime);
            // The heading keeps its 45°; only its time shifts by the latency.
            Assert.Equal(45, heading.Heading.DecimalDegrees, 6);
        }
    }
}
