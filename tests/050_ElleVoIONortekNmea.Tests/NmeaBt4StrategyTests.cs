/*
 * Checks Nortek NMEA decoding. A PNORBT4 bottom-track line publishes speed and distance to bottom
 * through separate sources, and a changed checksum is refused. A current profile begun by PNORC1
 * is published with its own recording time when a later time closes it.
 */
using System;
using System.Text;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.NortekNmea.Tests
{
    public class NmeaBt4StrategyTests
    {
        // Bottom track: beam distances 0.1234 and 0.5678, speed over ground 1.25 m/s towards 45.0
        // degrees, figure of merit 0.0100, distance to bottom 12.34 m; checksum 0x1B is the XOR of
        // the characters between $ and *.
        private const string Bt4 = "$PNORBT4,0.1234,0.5678,1.25,45.0,0.0100,12.34*1B";

        [Fact]
        public void Bt4GivesSpeedAndDistanceToBottom()
        {
            Assert.True(NmeaSentence.IsChecksumValid(Bt4));

            var strategy = new NmeaBt4Strategy(new UniqueCategory("Test"));
            SpeedObservation speed = null;
            DistanceObservation distance = null;
            strategy.Speed.NewObservation += (s, e) => speed = e.Observation;
            // Each handler keeps the last observation its source publishes, so a null after
            // decoding means nothing was published.
            strategy.DistanceToBottomDataSource.NewObservation += (s, e) => distance = e.Observation;

            // As the input does: the "*hh" suffix is cut off, the rest split on commas.
            var fields = Bt4.Substring(0, Bt4.IndexOf('*')).Split(',');
            Assert.True(strategy.IsMatch(fields));
            Assert.True(strategy.Decode(TimeSpan.FromSeconds(10), fields, Encoding.ASCII.GetBytes(Bt4 + "\r\n")));

            Assert.Equal(1.25, speed.Speed.MetresPerSecond, 9);
            Assert.Equal(12.34, distance.Distance.Metres, 9);
            strategy.Dispose();
        }

        [Fact]
        public void WrongChecksumIsRejected()
        {
            Assert.False(NmeaSentence.IsChecksumValid(Bt4.Replace("*1B", "*1C")));
        }

        [Fact]
        public void ProfileClosedByNewIecTimeKeepsItsOwnTime()
        {
            var strategy = new NortekCurrentProfileStrategy(new UniqueCategory("Test"));
            AdcpProfileSectionObservation published = null;
            strategy.ProfileSectionObservation.NewObservation += (s, e) => published = e.Observation;
            // The same PNORC1 line is decoded twice; only the time argument passed to Decode
            // differs.
            var c1 = "$PNORC1,031524,123045.50,1,2.5,0.10,0.20,0.01,50,50,50,50,90,90,90,90".Split(',');
            var first = new DateTime(2024, 3, 15, 12, 30, 45, DateTimeKind.Utc);

            // The first call opens a profile. The second, one second later, closes and publishes
            // it, and the profile's recording time must be the first call's time, not the closing
            // one.
            strategy.Decode(TimeSpan.FromSeconds(10), c1, new byte[1], first);
            strategy.Decode(TimeSpan.FromSeconds(11), c1, new byte[1], first.AddSeconds(1));

            Assert.Equal(first, published.Data.RecordingTime);
        }
    }
}
