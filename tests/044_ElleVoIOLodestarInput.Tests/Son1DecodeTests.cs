using System;
using System.Text;
using ElleVo.IO.LodestarInput.DataSentences;
using Xunit;

namespace ElleVo.IO.LodestarInput.Tests
{
    public class Son1DecodeTests
    {
        // ':' then six 7-character fields in thousandths (sway, surge, heave, roll, pitch,
        // heading), the status character and CR LF: 1 + 42 + 1 + 2 = 46 bytes.
        private const string Son1 = ": 001250-000500 000100 002500-001000 123456A\r\n";

        [Fact]
        public void Son1RecordGivesMotionAttitudeAndHeading()
        {
            var data = Encoding.ASCII.GetBytes(Son1);
            Assert.Equal(46, data.Length);

            var sentence = Assert.IsType<Son1DataSentence>(LodestarDataSentence.Create(TimeSpan.FromSeconds(10), data, TimeSpan.Zero));

            Assert.Equal(1.25, sentence.Sway.Metres, 9);
            Assert.Equal(-0.5, sentence.Surge.Metres, 9);
            Assert.Equal(0.1, sentence.Heave.Metres, 9);
            Assert.Equal(2.5, sentence.Roll.DecimalDegrees, 9);
            Assert.Equal(-1.0, sentence.Pitch.DecimalDegrees, 9);
            Assert.Equal(123.456, sentence.Heading.DecimalDegrees, 9);
            Assert.Equal("GGA and VTG, gyro settled", sentence.Status);
        }

        [Fact]
        public void RecordWithoutMarkerIsNotDecoded()
        {
            var data = Encoding.ASCII.GetBytes(Son1.Replace(':', '#'));

            Assert.Null(LodestarDataSentence.Create(TimeSpan.FromSeconds(10), data, TimeSpan.Zero));
        }

        [Fact]
        public void Son2RecordIsDecodedAsSon2()
        {
            // ':', time, roll, pitch and heading in thousandths, a blank, heading sigma, status,
            // CR LF: 38 bytes, after the end of an earlier line.
            var data = Encoding.ASCII.GetBytes("xxxxxx\r\n:123045.50 002500-001000 123456   2A\r\n");
            Assert.Equal(46, data.Length);

            var sentence = Assert.IsType<Son2DataSentence>(LodestarDataSentence.Create(TimeSpan.FromSeconds(10), data, TimeSpan.Zero));

            Assert.Equal(2.5, sentence.Roll.DecimalDegrees, 9);
            Assert.Equal(-1.0, sentence.Pitch.DecimalDegrees, 9);
            Assert.Equal(123.456, sentence.Heading.DecimalDegrees, 9);
            Assert.Equal(2.0, sentence.HeadingVariance, 9);
        }
    }
}
