using System;
using System.Collections.Generic;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;
using Xunit;

namespace ElleVo.Geodetics.Tests
{
    /// <summary>
    /// Expected values are the worked examples of IOGP Guidance Note 7-2 (Coordinate Conversions
    /// and Transformations including Formulas).
    /// </summary>
    public class GeodeticsTests
    {
        private static CoordinateOperationMethod CreateMethod(int methodCode, params Parameter[] parameters)
        {
            var coordOp = new CoordinateOperation { ParameterList = new List<Parameter>(parameters) };
            return CoordinateOperationMethod.Create(new epsg_coordoperationmethod { coord_op_method_code = methodCode }, coordOp);
        }

        private static Parameter P(int code, int methodCode, double value, int uom) =>
            new Parameter(code, methodCode, 1, value, uom, code.ToString(), 1, "No");

        // GN 7-2, Transverse Mercator (EPSG 9807): OSGB 1936 / British National Grid.
        [PresentationCoreFact]
        public void TransverseMercator_BritishNationalGrid_ForwardAndReverse()
        {
            var tm = CreateMethod(9807,
                P(8801, 9807, 49.0, 9102),          // latitude of natural origin
                P(8802, 9807, -2.0, 9102),          // longitude of natural origin
                P(8805, 9807, 0.9996012717, 9201),  // scale factor
                P(8806, 9807, 400000.0, 9001),      // false easting
                P(8807, 9807, -100000.0, 9001));    // false northing
            tm.Ellipsoid = new Ellipsoid(Length.FromMetres(6377563.396), 299.3249646, "Airy 1830");

            var grid = (Projected2D)tm.Forward(new Geographic2D(50.5, 0.5));
            Assert.Equal(577274.99, grid.Easting.Metres, 0.01);
            Assert.Equal(69740.50, grid.Northing.Metres, 0.01);

            var geo = (Geographic2D)tm.Reverse(new Projected2D(577274.99, 69740.50));
            // 1e-7 degree is about 1 cm on the ground.
            Assert.Equal(50.5, geo.Lat.DecimalDegrees, 1e-7);
            Assert.Equal(0.5, geo.Lon.DecimalDegrees, 1e-7);
        }

        private static readonly Parameter[] Wgs72ToWgs84 =
        {
            P(8605, 1033, 0.0, 9001),
            P(8606, 1033, 0.0, 9001),
            P(8607, 1033, 4.5, 9001),
            P(8608, 1033, 0.0, 9104),
            P(8609, 1033, 0.0, 9104),
            P(8610, 1033, 0.554, 9104),  // arc-seconds
            P(8611, 1033, 0.219, 9202),  // ppm
        };

        // GN 7-2, Position Vector transformation (EPSG 1033): WGS 72 to WGS 84.
        [Fact]
        public void PositionVector_Geocentric_Wgs72ToWgs84()
        {
            var pv = CreateMethod(1033, Wgs72ToWgs84);

            var output = (Geocentric)pv.Forward(new Geocentric(Length.FromMetres(3657660.66), Length.FromMetres(255768.55), Length.FromMetres(5201382.11)));

            Assert.Equal(3657660.78, output.X.Metres, 0.01);
            Assert.Equal(255778.43, output.Y.Metres, 0.01);
            Assert.Equal(5201387.75, output.Z.Metres, 0.01);
        }

        // The same GN 7-2 example through the geographic 2D form (EPSG 9606): the input point is
        // 55°N 4°E on WGS 72 (a 6378135, 1/f 298.26), whose geocentric form is the example input.
        [PresentationCoreFact]
        public void PositionVector_Geographic2D_Wgs72ToWgs84()
        {
            var coordOp = new CoordinateOperation
            {
                ParameterList = new List<Parameter>(Wgs72ToWgs84),
                SourceEllipsoid = new Ellipsoid(Length.FromMetres(6378135.0), 298.26, "WGS 72"),
                TargetEllipsoid = new Ellipsoid(Length.FromMetres(6378137.0), 298.257223563, "WGS 84"),
            };
            var pv = CoordinateOperationMethod.Create(new epsg_coordoperationmethod { coord_op_method_code = 9606 }, coordOp);

            var output = (Geographic2D)pv.Forward(new Geographic2D(55.0, 4.0));

            // Expected latitude and longitude of the published WGS 84 geocentric result
            // (3657660.78, 255778.43, 5201387.75): longitude atan2(Y, X), latitude by Bowring.
            double x = 3657660.78, y = 255778.43, z = 5201387.75;
            double a = 6378137.0, f = 1 / 298.257223563, b = a * (1 - f), e2 = f * (2 - f), ep2 = e2 / (1 - e2);
            double p = Math.Sqrt(x * x + y * y), theta = Math.Atan2(z * a, p * b);
            double lat = Math.Atan2(z + ep2 * b * Math.Pow(Math.Sin(theta), 3), p - e2 * a * Math.Pow(Math.Cos(theta), 3)) * 180 / Math.PI;
            double lon = Math.Atan2(y, x) * 180 / Math.PI;

            // 1e-7 degree is about 1 cm, the precision of the published values.
            Assert.Equal(lat, output.Lat.DecimalDegrees, 1e-7);
            Assert.Equal(lon, output.Lon.DecimalDegrees, 1e-7);
        }

        // An operation method code the program does not implement gives no method (null), which
        // CoordinateOperation.Create records as "(Not Implemented)".
        [Fact]
        public void Create_UnsupportedMethodCode_ReturnsNull()
        {
            Assert.Null(CreateMethod(9999));
        }
    }
}
