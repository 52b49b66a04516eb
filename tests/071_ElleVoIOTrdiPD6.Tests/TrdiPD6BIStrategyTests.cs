using System;
using System.Linq;
using System.Text;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.TrdiPD6.Tests
{
    public class TrdiPD6BIStrategyTests
    {
        // PD6 bottom-track, instrument-referenced velocity: ":BI,X,Y,Z,error,status", velocities
        // in mm/s, status A = good. Split on commas as the device does after trimming CR/LF, with
        // the line's bytes as the raw data.
        private static DataSentence Decode(string line, out bool accepted)
        {
            var strategy = new TrdiPD6BIStrategy(new UniqueCategory("Test"));
            DataSentence sentence = null;
            strategy.DataSource.NewDataSentence += (s, e) => sentence = e.DataSentence;
            accepted = strategy.Decode(TimeSpan.FromSeconds(3), line.Split(','), Encoding.ASCII.GetBytes(line));
            strategy.Dispose();
            return sentence;
        }

        [Fact]
        public void GoodBiSentenceGivesInstrumentVelocities()
        {
            var sentence = Decode(":BI,+00123,-00456,+00010,-00025,A", out bool accepted);

            Assert.True(accepted);
            var obs = sentence.ToObservations();
            var horizontal = obs.OfType<VelocityHorizontalObservation>().Single();
            Assert.Equal(0.123, horizontal.VelocityX.MetresPerSecond, 9);
            Assert.Equal(-0.456, horizontal.VelocityY.MetresPerSecond, 9);
            Assert.Equal(0.025, horizontal.SigmaVelocityX.MetresPerSecond, 9);
            Assert.Equal(0.010, obs.OfType<VelocityVerticalObservation>().Single().VelocityZ.MetresPerSecond, 9);
        }

        [Fact]
        public void BadStatusIsNotPublished()
        {
            // Status V (void) marks the velocities as bad: nothing is decoded or announced.
            var sentence = Decode(":BI,+00123,-00456,+00010,-00025,V", out bool accepted);

            Assert.False(accepted);
            Assert.Null(sentence);
        }
    }
}
