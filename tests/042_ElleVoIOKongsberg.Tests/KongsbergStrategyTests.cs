/*
 * Feeds Kongsberg EM datagrams and STM, S90 and Simrad ping lines to their decoders and checks the
 * results. EM and STM input goes through decode strategies whose observations are caught by
 * Capture, which subscribes to the first matching data source before decoding. S90 and ping
 * messages are built directly from split fields. Malformed input is expected to throw, and the
 * ping test parses under de-DE.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Linq;
using ElleVo.Common.Helpers;
using ElleVo.IO.Kongsberg.Em.Models;
using ElleVo.IO.Kongsberg.S90.Models;
using ElleVo.IO.Kongsberg.Simrad.Ping.Models;
using ElleVo.IO.Kongsberg.Stm.Models;
using ElleVo.NavViewCore.Observations;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace ElleVo.IO.Kongsberg.Tests
{
    public class KongsbergStrategyTests
    {
        /// <summary>
        /// Subscribes before decode runs, so only observations raised during decode are caught. If
        /// several are raised the last one is kept, and null means none was published.
        /// </summary>
        private static T Capture<T>(DataSource root, Action decode) where T : Observation
        {
            T result = null;
            root.All.OfType<DataSource<T>>().First().NewObservation += (s, e) => result = e.Observation;
            decode();
            return result;
        }

        private static byte[] EmDatagram(params byte[] body)
        {
            // Layout: 4-byte length, 0x02, body, 0x03, 2-byte checksum. A 4-byte body gives 12
            // bytes with a length of 8, which leaves out the length field itself.
            var data = new byte[4 + 1 + body.Length + 3];
            BitConverter.GetBytes(data.Length - 4).CopyTo(data, 0);
            data[4] = 0x02;
            body.CopyTo(data, 5);
            data[5 + body.Length] = 0x03;
            // The checksum is the sum of the body bytes as a ushort in machine byte order: 0x41 +
            // 0xD3 + 0x07 + 0xFF = 538.
            BitConverter.GetBytes((ushort)body.Sum(b => b)).CopyTo(data, 6 + body.Length);
            return data;
        }

        [Fact]
        public void EmDatagramIsPublishedWhole()
        {
            var strategy = new EmDecodeStrategy(new UniqueCategory("Test"), NullLogger.Instance);
            var datagram = EmDatagram(0x41, 0xD3, 0x07, 0xFF);

            var obs = Capture<MultibeamObservation>(strategy.DataSource, () => Assert.True(strategy.Decode(TimeSpan.Zero, datagram)));

            Assert.NotNull(obs);
        }

        [Fact]
        public void EmDatagramWithBadChecksumOrLengthIsRejected()
        {
            var strategy = new EmDecodeStrategy(new UniqueCategory("Test"), NullLogger.Instance);
            var datagram = EmDatagram(0x41, 0xD3, 0x07, 0xFF);
            // Byte 6 is the second body byte, so the sum no longer matches the stored checksum.
            datagram[6] ^= 0x10;

            Assert.Throws<InvalidDataException>(() => strategy.Decode(TimeSpan.Zero, datagram));
            // Taking seven of the nine bytes cuts off the checksum, while the length field still
            // claims five bytes after it.
            Assert.Throws<InvalidDataException>(() => strategy.Decode(TimeSpan.Zero, EmDatagram(0x41).Take(7).ToArray()));
        }

        [Fact]
        public void StmSentenceGivesClearances()
        {
            var strategy = new StmDecodeStrategy(new UniqueCategory("Test"));
            var split = "$PSTM,1,0.45,-1.20,508,0.30,0.10,0.05,0.02,1,*00".Split(',', '*');

            var obs = Capture<DistanceObservation>(strategy.DataSource, () => Assert.True(strategy.Decode(TimeSpan.Zero, split, new byte[1])));

            // Distance is the first value after the leading 1, so 0.45 m.
            Assert.Equal(0.45, obs.Distance.Metres, 9);
            // Any header other than $PSTM is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => strategy.Decode(TimeSpan.Zero, "$PXYZ,1,0.45,-1.20,508,0.30,0.10,0.05,0.02,1,*00".Split(',', '*'), new byte[1]));
        }

        [Fact]
        public void S90SentenceGivesPositionDepthSpeedAndCourse()
        {
            var split = "$SDS90,123045.50,5930.000,N,01045.000,E,120.5,10.0,275.5*00".Split(',', '*');

            var message = new S90Message(TimeSpan.Zero, split);

            // 5930.000 is degrees and minutes: 59 + 30/60 = 59.5; 01045.000 gives 10 + 45/60 =
            // 10.75.
            Assert.Equal(59.5, message.Latitude.DecimalDegrees, 9);
            Assert.Equal(10.75, message.Longitude.DecimalDegrees, 9);
            Assert.Equal(120.5, message.Depth.Value.Metres, 9);
            Assert.Equal(10.0, message.SpeedOverGround.Knots, 9);
            Assert.Equal(275.5, message.CourseOverGround.DecimalDegrees, 9);
            // Five fields end at the longitude value, before its hemisphere letter, so the
            // constructor must throw.
            Assert.Throws<ArgumentOutOfRangeException>(() => new S90Message(TimeSpan.Zero, split.Take(5).ToArray()));
        }

        [Fact]
        public void PingWithoutBackscatterLeavesItNaN()
        {
            // With only three fields, or with a non-numeric fourth field, Backscatter is NaN
            // rather than an error.
            Assert.True(double.IsNaN(new PingMessage(TimeSpan.Zero, "D1,123045,12.5".Split(',')).Backscatter));
            Assert.True(double.IsNaN(new PingMessage(TimeSpan.Zero, "D1,123045,12.5,x".Split(',')).Backscatter));
        }

        [Fact]
        public void PingDepthWithDecimalPointParsesUnderCommaCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // Depth, backscatter and slope use point decimals and must parse under de-DE.
                var message = new PingMessage(TimeSpan.Zero, "D1,123045,12.5,-30.5,1,2.5".Split(','));

                Assert.Equal(12.5, message.Depth.Metres, 9);
                Assert.Equal(-30.5, message.Backscatter, 9);
                Assert.Equal(2.5, message.BottomSlope.DecimalDegrees, 9);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
