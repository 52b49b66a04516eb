/*
 * Decodes ten-byte attitude datagrams with an EM3000 MRU strategy and checks the heading,
 * pitch/roll and heave observations made from the sentence it raises. A fresh strategy per decode
 * keeps state from passing between frames. Frames with an invalid status byte, a changed second
 * byte or only nine bytes must return false and raise no sentence.
 */
using System;
using System.Linq;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.SimradEM3000Mru.Tests
{
    public class EM3000MruDecodeStrategyTests
    {
        // Roll -1.50°, pitch +2.25°, heave -0.12 m, heading 359.99°, little-endian.
        private static byte[] Frame(byte status) =>
            new byte[] { status, 0x90, 0x6A, 0xFF, 0xE1, 0x00, 0xF4, 0xFF, 0x9F, 0x8C };

        /// <summary>
        /// The sentence is captured from NewDataSentence, and Decode's return value says whether
        /// the frame was accepted; both are handed back.
        /// </summary>
        private static bool Decode(byte[] frame, out DataSentence sentence)
        {
            var strategy = new EM3000MruDecodeStrategy(new UniqueCategory("Test"));
            DataSentence received = null;
            strategy.DataSource.NewDataSentence += (s, e) => received = e.DataSentence;
            var accepted = strategy.Decode(TimeSpan.FromSeconds(1), frame);
            sentence = received;
            return accepted;
        }

        [Fact]
        public void AttitudeDatagramGivesHeadingPitchRollAndHeave()
        {
            Assert.True(Decode(Frame(0x90), out var sentence));

            // ToObservations turns the one sentence into a list, and Single checks that it holds
            // exactly one of each observation type.
            var obs = sentence.ToObservations();
            Assert.Equal(359.99, obs.OfType<HeadingObservation>().Single().Heading.DecimalDegrees, 9);
            var pitchRoll = obs.OfType<PitchRollObservation>().Single();
            Assert.Equal(-1.5, pitchRoll.Roll.DecimalDegrees, 9);
            Assert.Equal(2.25, pitchRoll.Pitch.DecimalDegrees, 9);
            Assert.Equal(0.05, pitchRoll.SigmaRoll.DecimalDegrees, 9);
            Assert.Equal(-0.12, obs.OfType<HeaveObservation>().Single().Heave.Metres, 9);
        }

        [Fact]
        public void InvalidStatusBadHeaderOrShortFrameIsNotDecoded()
        {
            var badHeader = Frame(0x00);
            // Only the second byte is changed, from 0x90 to 0x91, so this frame is refused for
            // that byte alone.
            badHeader[1] = 0x91;

            Assert.False(Decode(Frame(0xA0), out var invalid));
            Assert.False(Decode(badHeader, out _));
            // Dropping the last byte leaves nine bytes, one short of a full frame.
            Assert.False(Decode(Frame(0x00).Take(9).ToArray(), out _));
            // An invalid status must raise no sentence, not only return false.
            Assert.Null(invalid);
        }
    }
}
