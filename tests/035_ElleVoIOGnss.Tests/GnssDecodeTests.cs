/*
 * Builds an MHI navigation frame byte by byte, checks its checksum, and reads each field back
 * through MhiNavHelpers; it also parses Symmetricom XLI position and time lines. MhiFrame puts
 * each value at its FieldOffsets position and writes the checksum only after all other bytes are
 * in place. The XLI strategy is created without running its constructor. The culture test switches
 * to de-DE and restores the previous culture in finally.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using ElleVo.Common.Time;
using ElleVo.IO.Gnss.MHI;
using ElleVo.IO.Gnss.SymmetricomXli;
using Xunit;

namespace ElleVo.IO.Gnss.Tests
{
    // The MHI and other strategies take WGS84 from Geodesy.Instance, which needs the geodetic
    // database; so the MHI frame is read here through MhiNavHelpers and the checksum check.
    public class GnssDecodeTests
    {
        private static byte[] MhiFrame()
        {
            // Every byte not set below stays zero.
            var frame = new byte[MhiNavDataTransport.MessageLength];
            // Fixed bytes at both ends of the frame, at 0 to 3 and 143 to 146, outside the summed
            // span.
            for (int i = 0; i < 4; i++) { frame[i] = 0xAD; frame[143 + i] = 0xAA; }
            frame[(int)FieldOffsets.Mode] = (byte)'N';
            new byte[] { 0x07, 0xEA, 12, 13, 14, 15, 16, 0x01, 0xF4 }.CopyTo(frame, (int)FieldOffsets.UtcTimeStamp);
            // Latitude -45 degrees: -2^38 in 40 bits.
            new byte[] { 0xC0, 0, 0, 0, 0 }.CopyTo(frame, (int)FieldOffsets.Latitude);
            // Heading 90 degrees: 2^21 of 2^23; pitch -90 degrees: -2^21 in 23 bits.
            new byte[] { 0x20, 0, 0 }.CopyTo(frame, (int)FieldOffsets.Heading);
            new byte[] { 0x60, 0, 0 }.CopyTo(frame, (int)FieldOffsets.Pitch);
            // North velocity -1.50 knots.
            new byte[] { 0xFF, 0xFF, 0x6A }.CopyTo(frame, (int)FieldOffsets.NorthVelocity);
            frame[(int)FieldOffsets.RudderType] = (byte)'R';
            new byte[] { 0xF0, 0x00 }.CopyTo(frame, (int)FieldOffsets.RightRudderAngle);
            // Written last: the sum of the 139 bytes from 4 to 142, cast to byte so only its low 8
            // bits remain. A byte changed after this line would not be reflected in the checksum.
            frame[147] = (byte)frame.Skip(4).Take(139).Sum(b => b);
            return frame;
        }

        [Fact]
        public void MhiFrameFieldsAreReadAtTheirOffsets()
        {
            var frame = MhiFrame();

            Assert.True(MhiNavGpsDataSentence.VerifyChecksum(frame));
            // 'N' at the Mode offset reads as Mode.Normal.
            Assert.Equal(Mode.Normal, MhiNavHelpers.GetMode(frame));
            Assert.Equal(new DateTime(2026, 12, 13, 14, 15, 16, 500), MhiNavHelpers.ToDateTime(frame, (int)FieldOffsets.UtcTimeStamp, DateTimeKind.Utc));
            Assert.Equal(-45.0, MhiNavHelpers.ToLatitude(frame, (int)FieldOffsets.Latitude).DecimalDegrees, 9);
            Assert.Equal(90.0, MhiNavHelpers.To23UnsignedAngle(frame, (int)FieldOffsets.Heading).DecimalDegrees, 9);
            Assert.Equal(-90.0, MhiNavHelpers.To23SignedAngle(frame, (int)FieldOffsets.Pitch).DecimalDegrees, 9);
            Assert.Equal(-1.5, MhiNavHelpers.ToVelocity(frame, (int)FieldOffsets.NorthVelocity).Knots, 9);
            Assert.Equal(-22.5, MhiNavHelpers.GetRightAngle(frame, MhiNavHelpers.GetRudderType(frame, FieldOffsets.RudderType)).DecimalDegrees, 9);
        }

        [Fact]
        public void MhiFrameWithBadChecksumOrShortIsRejected()
        {
            var frame = MhiFrame();
            // Flips one bit inside the summed span, so the sum no longer matches the stored
            // checksum.
            frame[40] ^= 1;

            Assert.False(MhiNavGpsDataSentence.VerifyChecksum(frame));
            // A 100-byte frame is shorter than MessageLength and must fail too.
            Assert.False(MhiNavGpsDataSentence.VerifyChecksum(MhiFrame().Take(100).ToArray()));
        }

        [Fact]
        public void XliPositionReadsPointDecimalsInACommaCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // Under a comma-decimal culture, 36.5 is read correctly only if the parser uses point
            // decimals.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                const string line = "F1 B N 51d30'36.5\" W 1d02'03.0\" 12.0m";

                var sentence = new SymmetricomXliDataSentence(TimeSpan.Zero, line, Encoding.ASCII.GetBytes(line));

                // Worked: 51 + 0.5 + 0.0101389 = 51.5101389 degrees.
                Assert.Equal(51 + 30 / 60.0 + 36.5 / 3600.0, sentence.LatitudeWgs84.DecimalDegrees, 9);
                // W makes the longitude negative: 1 + 0.0333333 + 0.0008333 gives -1.0341667.
                Assert.Equal(-(1 + 2 / 60.0 + 3 / 3600.0), sentence.LongitudeWgs84.DecimalDegrees, 9);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void XliTimeSentenceDayOfYearOneIsFirstOfJanuary()
        {
            const string line = "001:02:03:04.500 \r\n";

            var sentence = new SymmetricomXliTimeSentence(TimeSpan.Zero, line, Encoding.ASCII.GetBytes(line));

            // The line carries day of year 001 and no year, so the expected year is the current
            // one from TimeController.
            Assert.Equal(new DateTime(TimeController.UtcNow.Year, 1, 1, 2, 3, 4, 500), sentence.MessageUtc);
            Assert.Equal(TimeQualityFlag.LessThan1e3ns, sentence.TimeQuality);
        }

        [Fact]
        public void XliPollingIntervalIsTheConfiguredOne()
        {
            // Made without its constructor, which takes WGS84 from Geodesy.Instance.
            var strategy = (SymmetricomXliStrategy)FormatterServices.GetUninitializedObject(typeof(SymmetricomXliStrategy));
            // GetUninitializedObject leaves every field at its default, null for references, so
            // OutputConfig is given a value before UpdateConfig is called.
            strategy.OutputConfig = new SymmetricomXliOutputConfig();
            strategy.UpdateConfig(new SymmetricomXliOutputConfig { UpdateInterval = TimeSpan.FromSeconds(5) });

            // Read through IPeriodicStrategy, the interface that exposes UpdateInterval.
            Assert.Equal(TimeSpan.FromSeconds(5), ((IPeriodicStrategy)strategy).UpdateInterval);
        }
    }
}
