/*
 * Checks that the CSV export of a route information table wraps fields containing commas in double
 * quotes, so that they do not split into extra columns.
 */
using System.Collections.Generic;
using System.IO;
using ElleVo.NavViewCore.Routes.ViewModels;
using Xunit;

namespace ElleVo.NavViewCore.Tests
{
    public class RouteInformationViewModelTests
    {
        [Fact]
        public void ExportedFieldsContainingCommasAreQuoted()
        {
            var table = new RouteInformationTableViewModel
            {
                NameHeader = "Name", Easting1Header = "E1", Northing1Header = "N1", Easting2Header = "E2",
                Northing2Header = "N2", RadiusHeader = "R", StationHeader = "S",
                Items = new List<RouteInformationItemViewModel>
                {
                    new RouteInformationItemViewModel
                    {
                        // Name and Easting1 contain commas and must come out quoted. The empty
                        // Radius must give an empty field between two commas.
                        Name = "PI1, north", Easting1 = "1,5", Northing1 = "2", Easting2 = "3",
                        Northing2 = "4", Radius = "", Station = "0"
                    },
                },
            };
            var stream = new MemoryStream();

            // Disposing the writer flushes its buffered text into the MemoryStream. ToArray still
            // returns the bytes after the stream is closed.
            using (var writer = new StreamWriter(stream))
            {
                table.ExportCsv(writer);
            }

            var lines = System.Text.Encoding.UTF8.GetString(stream.ToArray()).Split('\n');
            // The item row is expected on the second line. TrimEnd drops a trailing carriage
            // return in case the export ends lines with CRLF.
            Assert.Equal("\"PI1, north\",\"1,5\",2,3,4,,0", lines[1].TrimEnd('\r'));
        }
    }
}
