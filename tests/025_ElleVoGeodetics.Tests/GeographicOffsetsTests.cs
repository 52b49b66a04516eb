/*
 * Checks two geographic methods built by CoordinateOperationMethod.Create from a method code and a
 * parameter list. Each test passes a Geographic2D point through Forward, and also through Reverse
 * for the rotation.
 */
using System.Collections.Generic;
using ElleVo.Common.Coordinates;
using ElleVo.EPSGModel;
using Xunit;

namespace ElleVo.Geodetics.Tests
{
    public class GeographicOffsetsTests
    {
        // Geographic2D offsets (EPSG 9619): latitude offset (8601) and longitude offset (8602), here in arc-seconds.
        [Fact]
        public void Offsets2DShiftLatitudeAndLongitude()
        {
            var coordOp = new CoordinateOperation
            {
                ParameterList = new List<Parameter>
                {
                    new Parameter(8601, 9619, 1, -5.86, 9104, "8601", 1, "No"),
                    new Parameter(8602, 9619, 1, 0.28, 9104, "8602", 2, "No"),
                }
            };
            var offsets = CoordinateOperationMethod.Create(new epsg_coordoperationmethod { coord_op_method_code = 9619 }, coordOp);

            var output = (Geographic2D)offsets.Forward(new Geographic2D(50.0, 2.0));

            // Arc-seconds become degrees by dividing by 3600: 50 − 5.86/3600 ≈ 49.9983722 and 2 +
            // 0.28/3600 ≈ 2.0000778.
            Assert.Equal(50.0 - 5.86 / 3600, output.Lat.DecimalDegrees, 9);
            Assert.Equal(2.0 + 0.28 / 3600, output.Lon.DecimalDegrees, 9);
        }

        // Longitude rotation (EPSG 9601), GN 7-2 example NTF (Paris) to NTF (Greenwich): the target
        // longitude is the source longitude plus the rotation of 2.5969213 grads (8602, unit 9105).
        [Fact]
        public void LongitudeRotationAddsTheOffsetForward()
        {
            var coordOp = new CoordinateOperation
            {
                ParameterList = new List<Parameter>
                {
                    new Parameter(8602, 9601, 1, 2.5969213, 9105, "8602", 1, "No"),
                }
            };
            var rotation = CoordinateOperationMethod.Create(new epsg_coordoperationmethod { coord_op_method_code = 9601 }, coordOp);

            // 2.5969213 grads × 0.9 gives 2.33722917 degrees, so longitude 0 maps forward to
            // 2.33722917 and back again.
            var forward = (Geographic2D)rotation.Forward(new Geographic2D(46.8, 0.0));
            var reverse = (Geographic2D)rotation.Reverse(new Geographic2D(46.8, 2.33722917));

            Assert.Equal(46.8, forward.Lat.DecimalDegrees, 9);
            Assert.Equal(2.33722917, forward.Lon.DecimalDegrees, 7);
            Assert.Equal(0.0, reverse.Lon.DecimalDegrees, 7);
        }
    }
}
