/*
 * Checks that GSV parts are grouped by part number. A part 1 discards an unfinished group, so only
 * the complete second group is published.
 */
using System;
using System.Linq;
using ElleVo.Common.Helpers;
using ElleVo.IO.NmeaInput.Models;
using ElleVo.NavViewCore.Observations.DataSentences;
using Xunit;

namespace ElleVo.IO.NmeaInput.Tests
{
    public class NmeaGsvStrategyTests
    {
        [Fact]
        public void FirstPartStartsANewGroupAfterAPartWasLost()
        {
            var strategy = new NmeaGsvStrategy(new UniqueCategory("Test"));
            NmeaGsv group = null;
            strategy.DataSource.NewDataSentence += (s, e) => group = e.DataSentence as NmeaGsv;

            // Part 2 of the first group is lost; the next group arrives whole.
            foreach (var line in new[] { "$GPGSV,2,1,02,01,40,083,46", "$GPGSV,2,1,02,03,10,200,30", "$GPGSV,2,2,02,04,20,300,35" })
                strategy.Decode(TimeSpan.FromSeconds(1), line.Split(','), System.Text.Encoding.ASCII.GetBytes(line));

            Assert.NotNull(group);
            // The satellites come from parts 1 and 2 of the second group. Satellite 01 from the
            // lost group is absent.
            Assert.Equal(new[] { "03", "04" }, group.SatelliteInfo.Select(i => i.Prn));
            strategy.Dispose();
        }
    }
}
