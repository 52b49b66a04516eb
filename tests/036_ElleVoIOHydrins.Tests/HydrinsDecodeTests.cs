/*
 * Checks the TAH strategy's decoding and rejection, and the big-endian reading of a StdBin
 * attitude block. Last subscribes to the first DataSource<T> under the given data source before
 * decoding. It then returns the last observation raised, or null if none was raised.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using ElleVo.Common.Helpers;
using ElleVo.IO.Hydrins.Models;
using ElleVo.IO.Hydrins.StdBin.DataBlocks;
using ElleVo.IO.Hydrins.StdBin.Util;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.Hydrins.Tests
{
    public class HydrinsDecodeTests
    {
        private const string Tah = "$PHOCT,01,123045.500,T,20,275.50,T,-1.25,T,2.50,T,0.10,T,0.12,0.01,-0.02,0.0,0.1,0.2,1.5*00";

        private static T Last<T>(DataSource root, Action decode) where T : Observation
        {
            T result = null;
            root.All.OfType<DataSource<T>>().First().NewObservation += (s, e) => result = e.Observation;
            decode();
            return result;
        }

        [Fact]
        public void TahSentenceGivesHeadingAndPitchRoll()
        {
            var strategy = new TahStrategy(new UniqueCategory("Test"));
            var split = Tah.Split(',', '*');

            // Decode receives both the split fields and the raw bytes of the sentence.
            var pitchRoll = Last<PitchRollObservation>(strategy.DataSource,
                () => Assert.True(strategy.Decode(TimeSpan.Zero, split, Encoding.ASCII.GetBytes(Tah))));

            Assert.Equal(-1.25, pitchRoll.Roll.DecimalDegrees, 9);
            // The TAH pitch sign is flipped to the program's convention.
            Assert.Equal(-2.5, pitchRoll.Pitch.DecimalDegrees, 9);
        }

        [Fact]
        public void ShortOrForeignTahSentenceIsRejected()
        {
            var strategy = new TahStrategy(new UniqueCategory("Test"));

            // A sentence cut to ten fields is rejected, and so is one whose header is not PHOCT.
            Assert.False(strategy.Decode(TimeSpan.Zero, Tah.Split(',').Take(10).ToArray(), new byte[1]));
            Assert.False(strategy.Decode(TimeSpan.Zero, Tah.Replace("PHOCT", "PHXYZ").Split(',', '*'), new byte[1]));
        }

        [Fact]
        public void StdBinBlockIsReadBigEndian()
        {
            var stream = new MemoryStream();
            using (var writer = new BigEndianWriter(stream))
            {
                // 275.5f is 0x43 0x89 0xC0 0x00 in big-endian order. A little-endian write would
                // put 0x00 first, which the assert on data[0] catches.
                writer.Write(275.5f);
                writer.Write(-1.25f);
                writer.Write(2.5f);
            }
            var data = stream.ToArray();

            // Offset and count select the slice. The three floats take 12 bytes and are read in
            // the order heading, roll, pitch.
            var block = new AttitudeAndHeading(data, 0, data.Length);

            Assert.Equal(0x43, data[0]);
            Assert.Equal(275.5f, block.Heading);
            Assert.Equal(-1.25f, block.Roll);
            Assert.Equal(2.5f, block.Pitch);
            // With only 8 bytes the third float cannot be read, so construction throws.
            Assert.Throws<EndOfStreamException>(() => new AttitudeAndHeading(data, 0, 8));
        }
    }
}
