using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using MathNet.Numerics.LinearAlgebra;
using Xunit;

namespace ElleVo.MathEx.Tests
{
    public class RotationTests
    {
        [Fact]
        public void R1_QuarterTurn_IsPassive()
        {
            // A passive (frame) rotation of +90 degrees about X sees the Y axis at -Z.
            var v = Rotation.R1(Angle.FromDegrees(90)) * Vector<double>.Build.Dense(new[] { 0, 1, 0d });

            Assert.Equal(0.0, v[0], 12);
            Assert.Equal(0.0, v[1], 12);
            Assert.Equal(-1.0, v[2], 12);
        }

        [Theory]
        [InlineData("123")]
        [InlineData("312")]
        public void Sequence_ComposedThenInverted_GivesIdentityAndAngles(string sequence)
        {
            var rx = Angle.FromDegrees(30);
            var ry = Angle.FromDegrees(-20);
            var rz = Angle.FromDegrees(50);

            Matrix<double> r, inverse;
            Angle[] angles;
            if (sequence == "123")
            {
                r = Rotation.R123(rx, ry, rz);
                // R1 R2 R3 is undone by R3(-z) R2(-y) R1(-x).
                inverse = Rotation.R3(rz.Inverse()) * Rotation.R2(ry.Inverse()) * Rotation.R1(rx.Inverse());
                angles = r.R123_ToRotationAngles();
            }
            else
            {
                r = Rotation.R312(rx, ry, rz);
                // R3 R1 R2 is undone by R2(-y) R1(-x) R3(-z).
                inverse = Rotation.R2(ry.Inverse()) * Rotation.R1(rx.Inverse()) * Rotation.R3(rz.Inverse());
                angles = r.R312_ToRotationAngles();
            }

            var product = r * inverse;
            for (var i = 0; i < 3; i++)
            for (var j = 0; j < 3; j++)
                Assert.Equal(i == j ? 1.0 : 0.0, product[i, j], 12);

            Assert.Equal(30.0, angles[0].DecimalDegrees, 9);
            Assert.Equal(-20.0, angles[1].DecimalDegrees, 9);
            Assert.Equal(50.0, angles[2].DecimalDegrees, 9);
        }

        // Each Jacobian is the derivative of its rotation: compared with a central difference.
        [Theory]
        [InlineData(2)]
        [InlineData(3)]
        public void Jacobian_MatchesTheDerivativeOfTheRotation(int axis)
        {
            System.Func<double, Matrix<double>> r = d => axis == 2 ? Rotation.R2(Angle.FromDegrees(d)) : Rotation.R3(Angle.FromDegrees(d));
            var jacobian = axis == 2 ? Rotation.R2Jacobian(Angle.FromDegrees(40)) : Rotation.R3Jacobian(Angle.FromDegrees(40));
            var numeric = (r(40.001) - r(39.999)) / (0.002 * System.Math.PI / 180);

            for (var i = 0; i < 3; i++)
            for (var j = 0; j < 3; j++)
                Assert.Equal(numeric[i, j], jacobian[i, j], 6);
        }

        // Opposite unit vectors: the rotation is a half turn taking one onto the other.
        [Fact]
        public void RotationTo_OppositeVector_IsAHalfTurn()
        {
            var a = Vector<double>.Build.Dense(new[] { 0.6, 0.8, 0 });
            foreach (var r in new[] { a.RotationMatrixTo(-a), a.GetRotationMatrixTo(-a) })
            {
                Assert.Equal(0.0, (r * a + a).L2Norm(), 12);
                Assert.Equal(1.0, r.Determinant(), 12);
            }
        }

        private sealed class FlatEarth : IGeographic3DToGeocentric
        {
            public Geocentric ToGeocentric(Geographic3D value) => new Geocentric();
            public Geographic3D ToGeographic3D(Geocentric value) => new Geographic3D(0, 0, Length.Zero);
        }

        // A sensor turned 90 degrees about Z on a level body at 0,0 maps with that turn, even
        // when the rotation is read before any conversion.
        [Fact]
        public void SensorRotationSetWithAWithCall_IsReturnedAsTheSensorToMappingRotation()
        {
            var local = new LocalCartesian(new Geographic3D(0, 0, Length.Zero), new FlatEarth());
            var body = new BodyCartesian(local).WithBodyState(new Geographic2D(0, 0), Length.Zero, Angle.Empty, Angle.Empty, Angle.Empty);
            var sensor = new SensorCartesian(body).WithSensorToBodyRotation(Angle.Empty, Angle.Empty, Angle.FromDegrees(90));

            var expected = Rotation.R3(Angle.FromDegrees(90));
            var rsm = sensor.GetRotationSensorToMapping();
            for (var i = 0; i < 3; i++)
            for (var j = 0; j < 3; j++)
                Assert.Equal(expected[i, j], rsm[i, j], 12);
        }
    }
}
