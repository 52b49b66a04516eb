/*
 * Decodes Innovator ROV lines into InnovatorDataSentence. In the test lines each field after the
 * header starts with a letter (H heading, D depth, A altitude, P pitch, R roll) followed by its
 * number.
 */
using System;
using ElleVo.IO.InnovatorROV;
using Xunit;

namespace ElleVo.IO.InnovatorROV.Tests
{
    public class InnovatorDecodeTests
    {
        // Split as the device splits a line: on ',' and '*'.
        private static string[] Split(string line) => line.Split(',', '*');

        [Fact]
        public void TaggedFieldsGiveHeadingDepthAltitudePitchAndRoll()
        {
            var sentence = new InnovatorDataSentence(TimeSpan.FromSeconds(1),
                Split("$ROV,H123.4,D12.5,A3.2,P-1.5,R2"), new InnovatorROVOptions());

            Assert.Equal(123.4, sentence.Heading.DecimalDegrees, 9);
            Assert.Equal(12.5, sentence.Depth.Metres, 9);
            Assert.Equal(3.2, sentence.Altitude.Metres, 9);
            Assert.Equal(-1.5, sentence.Pitch.DecimalDegrees, 9);
            // R2 has no decimals and still reads as 2.0.
            Assert.Equal(2.0, sentence.Roll.DecimalDegrees, 9);
        }

        [Fact]
        public void UnparsableFieldStaysInvalid()
        {
            var sentence = new InnovatorDataSentence(TimeSpan.FromSeconds(1),
                Split("$ROV,H123.4,Dxx"), new InnovatorROVOptions());

            // A bad depth makes only Depth invalid; the heading before it is kept.
            Assert.True(sentence.Heading.IsValid);
            Assert.False(sentence.Depth.IsValid);
        }

        [Fact]
        public void EmptyFieldIsSkippedAndTheOtherFieldsDecoded()
        {
            // The empty field between heading and depth is passed over and does not stop decoding.
            var sentence = new InnovatorDataSentence(TimeSpan.FromSeconds(1),
                Split("$ROV,H123.4,,D12.5"), new InnovatorROVOptions());

            Assert.Equal(123.4, sentence.Heading.DecimalDegrees, 9);
            Assert.Equal(12.5, sentence.Depth.Metres, 9);
        }
    }
}
