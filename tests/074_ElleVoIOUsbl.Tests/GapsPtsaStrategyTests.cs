using System;
using System.Text;
using ElleVo.Common.Helpers;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.IO.Usbl.Models;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.Usbl.Tests
{
    public class GapsPtsaStrategyTests
    {
        private static bool Decode(GapsPtsaDecodeStrategy strategy, string line, out UsblObservation fix, out DataSentence sentence)
        {
            UsblObservation published = null;
            DataSentence seen = null;
            if (strategy.UsblDataSource != null)
                strategy.UsblDataSource.NewObservation += (s, e) => published = e.Observation;
            strategy.DataSource.NewDataSentence += (s, e) => seen = e.DataSentence;
            var accepted = strategy.Decode(TimeSpan.FromSeconds(10), line.Split(','), Encoding.ASCII.GetBytes(line));
            fix = published;
            sentence = seen;
            return accepted;
        }

        [Fact]
        public void PtsagReplyGivesTheBeaconsPosition()
        {
            // $PTSAG: frame, time, date, transponder 2, 57 deg 30.6 min S, 003 deg 15.3 min W,
            // position flag 1, calculated depth 85.3, depth flag 1, sensor depth 85.1. (A fix's
            // further path turns it through Rotation3D, which holds a WPF Matrix3D and does not
            // load under Mono, so the reply is checked at the sentence that the strategy builds.)
            var line = "$PTSAG,F0012,123015.50,13,12,2026,2,5730.600,S,00315.300,W,1,85.3,1,85.1";
            var ptsag = (GapsPtsagDataSentence)GapsPtsaDataSentence.Create(TimeSpan.FromSeconds(10), line.Split(','), Encoding.ASCII.GetBytes(line), TimeSpan.Zero);

            Assert.Equal("2", ptsag.Id);
            Assert.Equal(new DateTime(2026, 12, 13, 12, 30, 15, 500, DateTimeKind.Utc), ptsag.MessageDateTime);
            var position = ptsag.UsblData.Geographic2D;
            Assert.Equal(-57.51, position.Lat.DecimalDegrees, 9);
            Assert.Equal(-3.255, position.Lon.DecimalDegrees, 9);
            Assert.Equal(85.3, ptsag.UsblData.UsblDataZ, 9);
            Assert.Equal(85.1, ptsag.DepthSensor.Metres, 9);
        }

        [Fact]
        public void DisabledOrShortPtsaSentences()
        {
            var strategy = new GapsPtsaDecodeStrategy(new UniqueCategory("Test"), null);
            strategy.SetSay(true);

            // A $PTSAX reply while only $PTSAY is enabled is published as a sentence, not as a fix.
            Assert.True(Decode(strategy, "$PTSAX,F0012,123015.50,13,12,2026,2,12.5,-40.25,1,85.3,1,85.1", out var fix, out var sentence));
            Assert.Null(fix);
            Assert.IsType<GapsPtsaxDataSentence>(sentence);

            Assert.Throws<ArgumentOutOfRangeException>(() => Decode(strategy, "$PTSAX,F0012,123015.50,13,12,2026,2", out _, out _));
            Assert.False(Decode(strategy, "$PSIMSSB,123015.50,B01", out _, out _));
        }
    }
}
