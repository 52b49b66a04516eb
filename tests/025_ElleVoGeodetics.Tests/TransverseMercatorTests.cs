/*
 * Checks that writing a TransverseMercator's properties back into its parameter list keeps
 * fractional origin values such as 49.5 and -2.5, not just their whole degrees.
 */
using System.Collections.Generic;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;
using ElleVo.Geodetics.Conversions;
using Xunit;

namespace ElleVo.Geodetics.Tests
{
    public class TransverseMercatorTests
    {
        /// <summary>
        /// Every parameter carries method code 9807, the same code that is passed to Create below.
        /// </summary>
        private static Parameter P(int code, double value, int uom) =>
            new Parameter(code, 9807, 1, value, uom, code.ToString(), 1, "No");

        // ProjectionViewModel.ParameterList writes the projection's properties back into its
        // parameters; a fractional origin must keep its decimal degrees.
        [Fact]
        public void UpdateParametersFromProperties_KeepsDecimalDegrees()
        {
            var coordOp = new CoordinateOperation
            {
                ParameterList = new List<Parameter>
                {
                    P(8801, 49.5, 9102), P(8802, -2.5, 9102), P(8805, 0.9996012717, 9201),
                    P(8806, 400000.0, 9001), P(8807, -100000.0, 9001),
                },
            };
            // The cast holds only if Create returns a TransverseMercator for this method code.
            var tm = (TransverseMercator)CoordinateOperationMethod.Create(new epsg_coordoperationmethod { coord_op_method_code = 9807 }, coordOp);

            tm.UpdateParametersFromProperties(1);

            // Indexes 0 and 1 follow the list's order above. Nine decimal places would catch any
            // truncation to whole degrees.
            Assert.Equal(49.5, tm.ParameterList[0].parameter_value.Value, 9);
            Assert.Equal(-2.5, tm.ParameterList[1].parameter_value.Value, 9);
        }
    }
}
