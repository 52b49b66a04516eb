/*
 * Checks that the coordinate operation built for method code 9615 gives an output flagged invalid
 * when its one parameter names a grid file that cannot be found.
 */
using System.Collections.Generic;
using ElleVo.Common.Coordinates;
using ElleVo.EPSGModel;
using Xunit;

namespace ElleVo.Geodetics.Tests
{
    public class NTv2Tests
    {
        // A grid file that is not installed (nor its Geodesy folder) leaves the operation invalid.
        [Fact]
        public void Forward_WithoutGridFile_ReturnsInvalid()
        {
            // The grid is named through param_value_file_ref, set by the object initializer after
            // the constructor runs.
            var parameter = new Parameter(8656, 9615, 1, 0.0, 0, "Latitude and longitude difference file", 1, "No") { param_value_file_ref = "NotInstalled.gsb" };
            var coordOp = new CoordinateOperation { ParameterList = new List<Parameter> { parameter } };
            var ntv2 = CoordinateOperationMethod.Create(new epsg_coordoperationmethod { coord_op_method_code = 9615 }, coordOp);

            // The cast expects Forward to return a Geographic2D even when the grid cannot be
            // loaded.
            var output = (Geographic2D)ntv2.Forward(new Geographic2D(50.5, 0.5));

            Assert.True(output.IsInvalid);
        }
    }
}
