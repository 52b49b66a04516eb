using System;
using System.Linq;
using System.Text;
using ElleVo.Common.Helpers;
using ElleVo.IO.Tss.DataSentences;
using ElleVo.IO.Tss.Models;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.Tss.Tests
{
    public class Tss1StrategyTests
    {
        private static DataSentence Decode(string line, out bool accepted)
        {
            var strategy = TssStrategyFactory.CreateTssStrategy(new UniqueCategory("Test"), TssMessageType.TSS1);
            DataSentence sentence = null;
            strategy.DataSource.NewDataSentence += (s, e) => sentence = e.DataSentence;
            accepted = strategy.Decode(TimeSpan.FromSeconds(3), Encoding.ASCII.GetBytes(line));
            strategy.Dispose();
            return sentence;
        }

        [Fact]
        public void Tss1LineGivesHeavePitchRollAndAccelerations()
        {
            // TSS1 ":XXAAAA MHHHHQMRRRR MPPPP": horizontal acceleration 0x0A x 3.83 cm/s2, vertical
            // 0x0010 x 0.0625 cm/s2, heave -0123 cm, status F, roll +0250 and pitch -0150 in
            // hundredths of a degree.
            var sentence = (Tss1DataSentence)Decode(":0A0010 -0123F 0250 -0150\r\n", out bool accepted);

            Assert.True(accepted);
            Assert.Equal(0.383, sentence.HorizontalAcceleration.MetresPerSecond2, 9);
            Assert.Equal(0.01, sentence.VerticalAcceleration.MetresPerSecond2, 9);
            Assert.Equal("F", sentence.StatusFlag);
            var obs = sentence.ToObservations();
            Assert.Equal(-1.23, obs.OfType<HeaveObservation>().Single().Heave.Metres, 9);
            var pitchRoll = obs.OfType<PitchRollObservation>().Single();
            Assert.Equal(2.5, pitchRoll.Roll.DecimalDegrees, 9);
            Assert.Equal(-1.5, pitchRoll.Pitch.DecimalDegrees, 9);
        }

        [Fact]
        public void Tss2LineWithPlusSignsIsDecoded()
        {
            // TSS2 ":HHHHH SEEEEQSRRRR SPPPPQ": heading 104.30 deg, heave +0123 cm, status F,
            // roll +0250 and pitch +0150 in hundredths of a degree, heading status F.
            var sentence = new Tss2DataSentence(TimeSpan.FromSeconds(3), ":10430 +0123F+0250 +0150F");

            Assert.Equal(104.3, sentence.Heading.DecimalDegrees, 9);
            Assert.Equal(1.23, sentence.Heave.Metres, 9);
            Assert.Equal(2.5, sentence.Roll.DecimalDegrees, 9);
            Assert.Equal(1.5, sentence.Pitch.DecimalDegrees, 9);
        }

        [Fact]
        public void Tss3LineGivesHeaveAndPitchRoll()
        {
            // TSS3 ": RRRRR HHHHHQRRRRR PPPPP": remote heave -0125 cm, heave -0050 cm, status F,
            // roll +0250 and pitch -0150 in hundredths of a degree.
            var obs = new Tss3DataSentence(TimeSpan.FromSeconds(3), ": -0125 -0050F 0250 -0150").ToObservations();

            Assert.Equal(-0.5, obs.OfType<HeaveObservation>().Single().Heave.Metres, 9);
            Assert.Equal(-1.5, obs.OfType<PitchRollObservation>().Single().Pitch.DecimalDegrees, 9);
        }

        [Fact]
        public void LineWithoutColonIsNotDecoded()
        {
            var sentence = Decode("0A0010 -0123F 0250 -0150\r\n", out bool accepted);

            Assert.False(accepted);
            Assert.Null(sentence);
        }
    }
}
