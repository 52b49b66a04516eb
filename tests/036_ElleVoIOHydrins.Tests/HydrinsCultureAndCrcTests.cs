/*
 * Checks that GP1 and TAH messages parse dot decimals while the thread culture is de-DE. It also
 * checks that the standard-binary CRC check works on a message that starts partway into a buffer.
 * InCommaCulture runs an action under de-DE and restores the previous culture even if an assert
 * throws.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using ElleVo.IO.Hydrins.DataSentences;
using ElleVo.IO.Hydrins.StdBin;
using Xunit;

namespace ElleVo.IO.Hydrins.Tests
{
    public class HydrinsCultureAndCrcTests
    {
        private static void InCommaCulture(Action action)
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                action();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Gp1MessageReadsPointDecimalsInACommaCulture()
        {
            InCommaCulture(() =>
            {
                // The fields are split on commas. The time 123045.500 reads as 12:30:45.500, and
                // 20.5 and 275.5 end up in Altitude and Heading.
                var gp1 = new SubmergenceGp1Message("$PIXSE,SUBGP1,123045.500,59.5,10.25,100.5,20.5,0.1,0.2,0.3,1.5,275.5,-1.25,2.5,0.4,0.5,00FF,0001".Split(','));

                Assert.Equal(new TimeSpan(0, 12, 30, 45, 500), gp1.UtcTime);
                Assert.Equal(20.5, gp1.Altitude.Metres, 9);
                Assert.Equal(275.5, gp1.Heading.DecimalDegrees, 9);
            });
        }

        [Fact]
        public void TahSentenceReadsPointDecimalsInACommaCulture()
        {
            InCommaCulture(() =>
            {
                // Splitting on '*' as well puts the checksum in its own final element.
                var tah = new TahDataSentence(TimeSpan.Zero, "$PHOCT,01,123045.500,T,20,275.50,T,-1.25,T,2.50,T,0.10,T,0.12,0.01,-0.02,0.0,0.1,0.2,1.5*00".Split(',', '*'));

                Assert.Equal(new TimeSpan(0, 12, 30, 45, 500), tah.UtcTimeOfDay);
                Assert.Equal(275.5, tah.Heading.DecimalDegrees, 9);
            });
        }

        // A message that starts part way into the buffer: count is its length from offset.
        [Fact]
        public void StdBinCrcIsCheckedOnASliceAtAnOffset()
        {
            var message = new byte[] { 0x49, 0x58, 0x02, 0x10, 0x20 };
            // The message bytes sum to 211 (0xD3), which follows the message big-endian as 00 00
            // 00 D3. With the 3 leading bytes skipped, the count covers 5 + 4 = 9 bytes.
            var sum = (uint)message.Sum(b => b);
            var data = new byte[] { 0xAA, 0xBB, 0xCC }
                .Concat(message)
                .Concat(new[] { (byte)(sum >> 24), (byte)(sum >> 16), (byte)(sum >> 8), (byte)sum })
                .ToArray();

            Assert.True(StdBinHeader.IsCrcValid(data, 3, data.Length - 3));
        }
    }
}
