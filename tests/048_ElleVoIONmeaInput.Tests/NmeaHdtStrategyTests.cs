using System;
using ElleVo.Common.Helpers;
using ElleVo.IO.NmeaInput.Models;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.NmeaInput.Tests
{
    public class NmeaHdtStrategyTests
    {
        // True heading 274.07 degrees; checksum 0x19 is the XOR of the characters between $ and *.
        private const string Hdt = "$HEHDT,274.07,T*19";

        private static string[] Split(string sentence)
        {
            // As the input does: the "*hh" suffix is cut off, the rest split on commas.
            return sentence.Substring(0, sentence.IndexOf('*')).Split(',');
        }

        [Fact]
        public void HdtGivesHeading()
        {
            Assert.True(NmeaSentence.IsChecksumValid(Hdt));

            var strategy = new NmeaHdtStrategy(new UniqueCategory("Test"));
            NmeaHdt sentence = null;
            strategy.DataSource.NewDataSentence += (s, e) => sentence = e.DataSentence as NmeaHdt;

            var fields = Split(Hdt);
            Assert.True(strategy.IsMatch(fields));
            Assert.True(strategy.Decode(TimeSpan.FromSeconds(10), fields, System.Text.Encoding.ASCII.GetBytes(Hdt + "\r\n")));

            Assert.NotNull(sentence);
            Assert.Equal(274.07, sentence.Heading.DecimalDegrees, 9);
            strategy.Dispose();
        }

        [Fact]
        public void WrongChecksumIsRejected()
        {
            Assert.False(NmeaSentence.IsChecksumValid("$HEHDT,274.07,T*18"));
        }
    }
}
