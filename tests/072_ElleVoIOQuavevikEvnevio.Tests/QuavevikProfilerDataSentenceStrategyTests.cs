/*
 * Tests the profiler strategy and sentence, which are reached through reflection because they are
 * internal to the driver. One test checks that a one-byte frame is refused. The other checks that
 * the head rotation field, given in tenths of a degree, reads back in degrees.
 */
using System;
using System.Text;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.DataSentences;
using Xunit;

namespace ElleVo.IO.QuavevikEvnevio.Tests
{
    public class QuavevikProfilerDataSentenceStrategyTests
    {
        // The profiler strategy is internal to the driver.
        private static DataSentenceStrategy Create() =>
            (DataSentenceStrategy)Activator.CreateInstance(
                typeof(QuavevikEvnevioDataSentenceStrategy).Assembly.GetType("ElleVo.IO.QuavevikEvnevio.Profiler.QuavevikProfilerDataSentenceStrategy"),
                new UniqueCategory("Test"));

        [Fact]
        public void ShortFrameIsNotRecognised()
        {
            // A single byte is too short to hold the header, so Decode must return false.
            Assert.False(((IDecodeDataSentence)Create()).Decode(TimeSpan.Zero, new byte[] { 0x25 }));
        }

        [Fact]
        public void HeadRotationIsTenthsOfDegrees()
        {
            // Header: count 0050, slot 02, source 00, ASCII reply, processed format. Payload: head
            // position 0,0,0, rotation 1800 (tenths), no samples, then the other fixed fields.
            var payload = new string('0', 18) + "001800" + "000000" + "00000" + "00000" + "0016" + "15000"
                          + "12304507" + "00100" + "000";
            var sentence = Activator.CreateInstance(
                typeof(QuavevikEvnevioDataSentenceStrategy).Assembly.GetType("ElleVo.IO.QuavevikEvnevio.Profiler.QuavevikProfilerDataSentence"),
                TimeSpan.Zero, Encoding.ASCII.GetBytes("%D0050020000" + payload + "\r"));

            // The property is read by name, and the rotation of 1800 tenths gives 180.0 degrees.
            var rotation = (Angle)sentence.GetType().GetProperty("RotationalPosition").GetValue(sentence);
            Assert.Equal(180.0, rotation.DecimalDegrees, 9);
        }
    }
}
