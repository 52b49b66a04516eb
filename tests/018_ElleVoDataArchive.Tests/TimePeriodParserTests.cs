/*
 * Checks that the time period parser splits observations at gaps. With a one-second interval,
 * samples at 0, 1, 2, 10 and 11 seconds give two periods, and the second runs from the sample at
 * 10 s to the one at 11 s.
 */
using System;
using System.Linq;
using ElleVo.DataArchive.Controls.DataSourceSelector;
using ElleVo.DataArchive.DataModels;
using Xunit;

namespace ElleVo.DataArchive.Tests
{
    public class TimePeriodParserTests
    {
        [Fact]
        public void ObservationAfterGapOpensNextPeriod()
        {
            var start = new DateTime(2024, 7, 3, 6, 0, 0, DateTimeKind.Utc);
            var times = new[] { 0, 1, 2, 10, 11 }.Select(s => new ObservationData(new HeadingObs(start.AddSeconds(s), 1, null))).ToList();

            var periods = new TimePeriodParser(times, TimeSpan.FromSeconds(1), "Gyro").GetTimePeriods();

            Assert.Equal(2, periods.Count);
            Assert.Equal(start.AddSeconds(10), periods[1].Start);
            Assert.Equal(start.AddSeconds(11), periods[1].End);
        }
    }
}
