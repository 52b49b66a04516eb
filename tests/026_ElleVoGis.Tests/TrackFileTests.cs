/*
 * Checks that CSV and NavLab track files parse dot decimals in any culture. It also checks that
 * they can be read while another stream still holds them open for writing. Each test instance gets
 * its own temporary folder, which is removed with its contents on Dispose.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using ElleVo.Gis.CsvLayer;
using ElleVo.Gis.NavLab;
using Xunit;

namespace ElleVo.Gis.Tests
{
    public class TrackFileTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "track-" + Guid.NewGuid().ToString("N"));

        public TrackFileTests() => Directory.CreateDirectory(folder);

        public void Dispose() => Directory.Delete(folder, true);

        [Fact]
        public void CsvTrackIsReadWithDotDecimalsWhateverTheCulture()
        {
            var path = Path.Combine(folder, "track.csv");
            // Judging by the asserts, the fifth and sixth fields are easting and northing and the
            // eighth is heading.
            File.WriteAllText(path, "0,0,0,0,612345.5,6543210.25,0,45.5\n");
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");

                var item = CsvData.CreateFromFile(path, new ParsingConfig()).CsvItems.Single();

                Assert.Equal(612345.5, item.Easting.Projected2DValue, 9);
                Assert.Equal(6543210.25, item.Northing.Projected2DValue, 9);
                Assert.Equal(45.5, item.Heading.DecimalDegrees, 9);
            }
            finally
            {
                // CurrentCulture is set per thread, so restoring it keeps de-DE from reaching
                // later tests that run on this thread.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void CsvTrackStillBeingWrittenIsRead()
        {
            var path = Path.Combine(folder, "logging.csv");
            // The writer opens with FileShare.Read and stays open during the read, so the reader
            // has to open the file with a share mode that tolerates an active writer.
            using (var logger = new StreamWriter(new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read)))
            {
                logger.Write("0,0,0,0,100,200,0,90\n");
                // Flush pushes the buffered line into the file. Without it the reader could find
                // the file empty.
                logger.Flush();

                Assert.Single(CsvData.CreateFromFile(path, new ParsingConfig()).CsvItems);
            }
        }

        [Fact]
        public void NavLabFileStillBeingWrittenIsRead()
        {
            var path = Path.Combine(folder, "logging.bin");
            using (var logger = new BinaryWriter(new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read)))
            {
                // One record of 21 doubles: time, latitude, longitude, then the rest.
                logger.Write(1.0);
                logger.Write(60.5);
                logger.Write(5.25);
                // Fills the remaining 18 doubles so the record is a full 21 × 8 = 168 bytes.
                for (int i = 3; i < 21; i++)
                    logger.Write(0.0);
                logger.Flush();

                var item = NavLabData.CreateFromFile(path).NavLabItems.Single();
                Assert.Equal(60.5, item.Latitude.Value, 9);
            }
        }
    }
}
