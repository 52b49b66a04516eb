/*
 * Checks the parts of the EPSG model that need no database. FormatUoMValue writes a value with the
 * unit of a unit code. The registry's lower-case kind, orientation and unit-type text is mapped
 * onto enums. An area's four bounds are turned into a Rect. Number formatting runs inside the
 * nested InvariantCulture scope, which sets the thread culture and puts the previous one back on
 * dispose, so the expected separators hold on any machine. The enum cases show the text match is
 * case-sensitive: capitalised or unlisted text falls to Unknown or NotImplemented.
 */
using System.Globalization;
using System.Threading;
using System.Windows;
using Xunit;

namespace ElleVo.EPSGModel.Tests
{
    /// <summary>
    /// The parts of the EPSG model that work without the database: unit formatting and the
    /// mapping of the registry's text codes.
    /// </summary>
    public class EpsgModelTests
    {
        /// <summary>
        /// Codes 9001 and 9002 give two decimals, a thousands separator and a short symbol. Code
        /// 9036 keeps the value's own digits and writes the unit name in full. An unlisted code or
        /// null gives the bare number.
        /// </summary>
        [Theory]
        [InlineData(1234.5, 9001, "1,234.50 m")]
        [InlineData(1234.5, 9002, "1,234.50 ft")]
        [InlineData(2.5, 9036, "2.5 kilometre")]
        [InlineData(2.5, 4242, "2.5")]  // a code that is not listed
        [InlineData(2.5, null, "2.5")]
        public void FormatUoMValue_WritesTheUnitOfTheCode(double value, int? uomCode, string expected)
        {
            // The using block puts the previous culture back even when the assertion throws, so a
            // failure does not leave later tests running in the invariant culture.
            using (new InvariantCulture())
            {
                Assert.Equal(expected, value.FormatUoMValue(uomCode));
            }
        }

        [Fact]
        public void FormatUoMValue_SexagesimalDms_PrintsDegreesMinutesSeconds()
        {
            // EPSG 9110 packs 52°30'45" as 52.3045 (DDD.MMSSsss).
            using (new InvariantCulture())
            {
                // Seconds are printed with four decimals, and single spaces separate the degree,
                // minute and second parts.
                Assert.Equal("52° 30' 45.0000\"", 52.3045.FormatUoMValue(9110));
            }
        }

        /// <summary>
        /// "Geographic 2D" differs from the mapped text only by case, yet it gives Unknown, the
        /// same result as null.
        /// </summary>
        [Theory]
        [InlineData("geographic 2D", CoordinateReferenceSystemKind.Geographic2D)]
        [InlineData("compound", CoordinateReferenceSystemKind.Compound)]
        [InlineData("Geographic 2D", CoordinateReferenceSystemKind.Unknown)]
        [InlineData(null, CoordinateReferenceSystemKind.Unknown)]
        public void CoordinateReferenceSystemKind_MatchesTheExactText(string kind, CoordinateReferenceSystemKind expected)
        {
            // The initializer sets only the text field, so the property under test reads nothing
            // but that string.
            Assert.Equal(expected, new epsg_coordinatereferencesystem { coord_ref_sys_kind = kind }.CoordinateReferenceSystemKind);
        }

        /// <summary>
        /// A capitalised direction and a compound one such as "north-east" both give NotImplemented
        /// rather than a value.
        /// </summary>
        [Theory]
        [InlineData("north", CoordinateAxisOrientations.North)]
        [InlineData("down", CoordinateAxisOrientations.Down)]
        [InlineData("North", CoordinateAxisOrientations.NotImplemented)]
        [InlineData("north-east", CoordinateAxisOrientations.NotImplemented)]
        public void CoordinateAxisOrientation_OnlyTheSixPlainDirections(string orientation, CoordinateAxisOrientations expected)
        {
            Assert.Equal(expected, new epsg_coordinateaxis { coord_axis_orientation = orientation }.CoordinateAxisOrientation);
        }

        [Theory]
        [InlineData("length", UomTypes.Length)]
        [InlineData("angle", UomTypes.Angle)]
        [InlineData("Length", UomTypes.Unknown)]
        public void UomType_MatchesTheExactText(string type, UomTypes expected)
        {
            Assert.Equal(expected, new epsg_unitofmeasure { unit_of_meas_type = type }.UomType);
        }

        /// <summary>
        /// Rect takes (x, y, width, height). Here x is west 5, y is south 50, width is east minus
        /// west, 10 - 5 = 5, and height is north minus south, 60 - 50 = 10.
        /// </summary>
        [Fact]
        public void Area_Rect_SpansTheBounds()
        {
            var area = new epsg_area { area_west_bound_lon = 5, area_north_bound_lat = 60, area_east_bound_lon = 10, area_south_bound_lat = 50 };

            Assert.Equal(new Rect(5, 50, 5, 10), area.Rect);
        }

        // An area crossing 180° (west 170, east -170) is the 20° strip over the antimeridian.
        [Fact]
        public void Area_Rect_CrossingTheAntimeridianIsTheNarrowStrip()
        {
            // Going east from 170 to -170 gives a width of -170 + 360 - 170 = 20, not the 340 of a
            // plain subtraction. The height is 10 - (-10) = 20.
            var area = new epsg_area { area_west_bound_lon = 170, area_north_bound_lat = 10, area_east_bound_lon = -170, area_south_bound_lat = -10 };

            Assert.Equal(new Rect(170, -10, 20, 20), area.Rect);
        }

        [Fact]
        public void Area_Rect_IsEmptyWhenABoundIsMissing()
        {
            // No south bound is given, and the result is Rect.Empty rather than a rect with a zero
            // or open edge.
            var area = new epsg_area { area_west_bound_lon = 5, area_north_bound_lat = 60, area_east_bound_lon = 10 };

            Assert.True(area.Rect.IsEmpty);
        }

        private sealed class InvariantCulture : System.IDisposable
        {
            /// <summary>
            /// Field initializers run before the constructor body, so this captures the thread's
            /// culture before it is swapped and Dispose can restore it.
            /// </summary>
            private readonly CultureInfo previous = Thread.CurrentThread.CurrentCulture;

            public InvariantCulture()
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            }

            public void Dispose()
            {
                Thread.CurrentThread.CurrentCulture = previous;
            }
        }
    }
}
