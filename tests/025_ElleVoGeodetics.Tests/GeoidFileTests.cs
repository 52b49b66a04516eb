/*
 * Checks the text geoid readers. AsciiGridGeoid parses an ESRI ASCII grid header and rows into a
 * model queried by x and y. IsGeoid reads an ISG file, and ISGeoidHeader parses a dictionary of
 * header entries. Reader builds each input in memory. InCulture runs a read under a named culture
 * and then restores the old one. The de-DE cases show that dot decimals parse the same under a
 * comma-decimal culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Geoid;
using Xunit;

namespace ElleVo.Geodetics.Tests
{
    /// <summary>
    /// Geoid files read from text: ESRI ASCII grids (AsciiGridGeoid) and ISG files (IsGeoid). Both store the
    /// northern row first; the files use a dot decimal whatever the machine's culture.
    /// </summary>
    public class GeoidFileTests
    {
        /// <summary>
        /// ASCII bytes in a MemoryStream let each test pass a literal file text without touching
        /// the disk.
        /// </summary>
        private static StreamReader Reader(string text) => new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes(text)));

        private static T InCulture<T>(string name, Func<T> read)
        {
            var saved = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo(name);
            // The finally block restores the saved culture even when read throws, so a failed
            // parse does not leave de-DE set for later tests.
            try { return read(); }
            finally { CultureInfo.CurrentCulture = saved; }
        }

        // Cell centres x 10..12, y 50 (south row, last in the file) and 51 (north row, first).
        [Fact]
        public void AsciiGridNodesGiveTheirFileValues()
        {
            // Rows go north to south from yllcenter 50 with cellsize 1, so the last row sits at y
            // 50 and the first at y 51. Columns start at x 10, so (10, 51) is the first value, 1,
            // and (12, 50) is the last, 6.
            var model = new AsciiGridGeoid(Reader("ncols 3\nnrows 2\nxllcenter 10\nyllcenter 50\ncellsize 1\nNODATA_value -9999\n1 2 3\n4 5 6\n")).GeoidModel;

            Assert.Equal(1.0, model.GetValue(10, 51));
            Assert.Equal(6.0, model.GetValue(12, 50));
        }

        // NODATA_value is optional; the first data row follows the cell size.
        [Fact]
        public void AsciiGridWithoutNoDataLineKeepsTheFirstRow()
        {
            // With no NODATA line, the line after cellsize has to be read as data rather than as
            // another header entry, and (10, 51) still gives 1.
            var model = new AsciiGridGeoid(Reader("ncols 3\nnrows 2\nxllcenter 10\nyllcenter 50\ncellsize 1\n1 2 3\n4 5 6\n")).GeoidModel;

            Assert.Equal(1.0, model.GetValue(10, 51));
        }

        [Fact]
        public void AsciiGridWithDotDecimalsReadsTheSameUnderACommaCulture()
        {
            // With cellsize 0.5, the north row sits at 50 + 0.5 = 50.5, so (10, 50.5) is the first
            // value, 1.25. Parsing under de-DE rules would not turn "1.25" into 1.25.
            var model = InCulture("de-DE", () => new AsciiGridGeoid(Reader("ncols 2\nnrows 2\nxllcenter 10\nyllcenter 50\ncellsize 0.5\nNODATA_value -9999\n1.25 2.5\n3.75 5\n")).GeoidModel);

            Assert.Equal(1.25, model.GetValue(10, 50.5));
        }

        /// <summary>
        /// Lat max 51 is the first row and lon min 10 the first column, so the corner values are
        /// 1.5 at (51, 10) and 6.5 at (50, 12).
        /// </summary>
        private const string IsgGrid =
            "begin_of_head ================================================\n" +
            "data units     : meters\n" +
            "data format    : grid\n" +
            "coord type     : geodetic\n" +
            "coord units    : deg\n" +
            "lat min        : 50.0\n" +
            "lat max        : 51.0\n" +
            "lon min        : 10.0\n" +
            "lon max        : 12.0\n" +
            "delta lat      : 1.0\n" +
            "delta lon      : 1.0\n" +
            "nrows          : 2\n" +
            "ncols          : 3\n" +
            "nodata         : -9999.0\n" +
            "end_of_head ==================================================\n" +
            "1.5 2.5 3.5\n" +
            "4.5 5.5 6.5\n";

        [Fact]
        public void IsgGridWithDotDecimalsReadsTheSameUnderACommaCulture()
        {
            var geoid = InCulture("de-DE", () => new IsGeoid(Reader(IsgGrid)));

            // Here latitude comes first, unlike the x, y order of the ASCII grid. The last
            // argument is the number of decimal places xUnit rounds to before comparing.
            Assert.Equal(1.5, geoid.GetValue(new Latitude(51.0), new Longitude(10.0)).Metres, 9);
            Assert.Equal(6.5, geoid.GetValue(new Latitude(50.0), new Longitude(12.0)).Metres, 9);
        }

        [Fact]
        public void IsgProjectedHeaderWithDotDecimalsReadsTheSameUnderACommaCulture()
        {
            // A projected header gives its north minimum and north spacing in metres. The nodata
            // entry of -9999.0 is what IsValidValue rejects.
            var header = InCulture("de-DE", () => new ISGeoidHeader(new Dictionary<string, string>
            {
                { "coord type", "projected" },
                { "coord units", "meters" },
                { "north min", "1000.5" },
                { "delta north", "0.5" },
                { "nodata", "-9999.0" },
            }));

            Assert.Equal(1000.5, header.NorthMin.Metres, 9);
            Assert.Equal(0.5, header.DeltaNorth.Metres, 9);
            Assert.False(header.IsValidValue(-9999.0));
        }
    }
}
