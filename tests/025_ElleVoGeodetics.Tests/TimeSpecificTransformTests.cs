/*
 * Builds time-specific Helmert operations whose only non-zero term is a scale, then checks that
 * Forward multiplies every geocentric axis by the same factor. The theory runs once for each
 * method code. CoordinateOperationMethod.Create picks the implementation from that code and reads
 * its values from the CoordinateOperation's ParameterList.
 */
using System.Collections.Generic;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;
using Xunit;

namespace ElleVo.Geodetics.Tests
{
    public class TimeSpecificTransformTests
    {
        /// <summary>
        /// Builds one parameter and uses the code's digits as its name. The method code is passed
        /// in so that each list matches the method under test.
        /// </summary>
        private static Parameter P(int code, int methodCode, double value, int uom) =>
            new Parameter(code, methodCode, 1, value, uom, code.ToString(), 1, "No");

        // Time-specific position vector (1065) and coordinate frame (1066) with zero translations
        // and rotations and a 10 ppm scale: every geocentric coordinate grows by 10 ppm.
        [Theory]
        [InlineData(1065)]
        [InlineData(1066)]
        public void ScaleOnlyParameters_ScaleTheCoordinates(int methodCode)
        {
            var coordOp = new CoordinateOperation
            {
                ParameterList = new List<Parameter>
                {
                    P(8605, methodCode, 0.0, 9001),
                    P(8606, methodCode, 0.0, 9001),
                    P(8607, methodCode, 0.0, 9001),
                    P(8608, methodCode, 0.0, 9104),
                    P(8609, methodCode, 0.0, 9104),
                    P(8610, methodCode, 0.0, 9104),
                    P(8611, methodCode, 10.0, 9202),  // ppm
                    P(1049, methodCode, 2010.0, 1029), // reference epoch, years
                }
            };
            var method = CoordinateOperationMethod.Create(new epsg_coordoperationmethod { coord_op_method_code = methodCode }, coordOp);

            var output = (Geocentric)method.Forward(new Geocentric(Length.FromMetres(3657660.66), Length.FromMetres(255768.55), Length.FromMetres(5201382.11)));

            // 10 ppm makes the factor 1.00001, so 3657660.66 becomes about 3657697.2366. The 0.001
            // m tolerance allows only for rounding.
            Assert.Equal(3657660.66 * 1.00001, output.X.Metres, 0.001);
            Assert.Equal(255768.55 * 1.00001, output.Y.Metres, 0.001);
            Assert.Equal(5201382.11 * 1.00001, output.Z.Metres, 0.001);
        }
    }
}
