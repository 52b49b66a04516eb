using System;
using System.Collections.Generic;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Tides;
using Xunit;

namespace ElleVo.NavViewCore.Tests
{
    public class TideTests
    {
        private static readonly DateTime T0 = new DateTime(2024, 3, 1, 10, 0, 0, DateTimeKind.Utc);

        private static TideStation Station(params double[] hourlyTides)
        {
            var station = new TideStation { Name = "Harbour" };
            for (var i = 0; i < hourlyTides.Length; i++)
            {
                station.TideRecords.Add(new TideRecord { DateTimeUtc = T0.AddHours(i), Tide = Length.FromMetres(hourlyTides[i]) });
            }
            return station;
        }

        [Theory]
        // 1.0 m at 10:00 and 2.0 m at 11:00: at 10:15 a quarter of the rise, 1.25 m.
        [InlineData(TimeSearchMethod.Linear, 15, 1.25)]
        // Nearest record to 10:15 is the 10:00 one; to 10:45 the 11:00 one.
        [InlineData(TimeSearchMethod.UseNearest, 15, 1.0)]
        [InlineData(TimeSearchMethod.UseNearest, 45, 2.0)]
        // Records on t^2 (t in hours from 10:00: 0, 1, 4, 9) are fitted exactly by the cubic: 1.5^2 = 2.25.
        [InlineData(TimeSearchMethod.Polynomial, 90, 2.25)]
        // Up to TimeSearchLimit (30 min) before the first record, that record's tide is used.
        [InlineData(TimeSearchMethod.Linear, -29, 1.0)]
        public void TideAtATimeComesFromTheStationRecords(TimeSearchMethod method, int minutesAfter, double expected)
        {
            var station = method == TimeSearchMethod.Polynomial ? Station(0, 1, 4, 9) : Station(1.0, 2.0, 1.5);

            var tide = station.FindTide(T0.AddMinutes(minutesAfter), method);

            Assert.Equal(expected, tide.Metres, 6);
        }

        [Fact]
        public void TideForGivenRecordsComesFromThoseRecords()
        {
            var station = Station(1.0, 2.0, 1.5);
            var records = new List<TideRecord>
            {
                new TideRecord { DateTimeUtc = T0, Tide = Length.FromMetres(3.0) },
                new TideRecord { DateTimeUtc = T0.AddHours(1), Tide = Length.FromMetres(5.0) },
            };

            // 3.0 m at 10:00 and 5.0 m at 11:00: at 10:15 a quarter of the rise, 3.5 m.
            Assert.Equal(3.5, station.FindTide(T0.AddMinutes(15), records, TimeSearchMethod.Linear).Metres, 6);
        }

        [Theory]
        [InlineData(-31)]   // more than TimeSearchLimit (30 min) before the first record
        [InlineData(181)]   // after the last record
        public void TimesOutsideTheRecordsAreRejected(int minutesAfter)
        {
            var station = Station(1.0, 2.0, 1.5);
            Assert.Throws<ArgumentOutOfRangeException>(() => station.FindTide(T0.AddMinutes(minutesAfter), TimeSearchMethod.Linear));
        }
    }
}
