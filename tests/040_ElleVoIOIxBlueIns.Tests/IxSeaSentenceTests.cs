using System;
using ElleVo.Common.Coordinates;
using ElleVo.Geodetics;
using ElleVo.IO.IxBlueIns.DataSentences;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.IxBlueIns.Tests
{
    public class IxSeaSentenceTests
    {
        // The INS CRS is the working CRS here: the geodetic database is not set up in the tests.
        private static readonly IReprojector Identity = new Reprojector(c => c, 4326, 4326, "Test");

        /// <summary>
        /// As the driver does: checksum checked when present, fields split on ',' and '*'.
        /// </summary>
        private static string[] Split(string body)
        {
            var line = body + "*" + NmeaSentence.GetChecksum(body + "*");
            Assert.True(NmeaSentence.IsChecksumValid(line));
            return line.Split(',', '*');
        }

        [Fact]
        public void AttitudeAndPositionSentencesGiveTheirValues()
        {
            var attitude = new IxSeaAttitudeDataSentence(TimeSpan.FromSeconds(5), Split("$PIXSE,ATITUD,1.250,-0.500"));
            var position = new IxSeaPositionDataSentence(TimeSpan.FromSeconds(5), Split("$PIXSE,POSITI,58.10000000,5.20000000,-12.500"), Identity);

            Assert.Equal(1.25, attitude.Roll.DecimalDegrees, 9);
            Assert.Equal(-0.5, attitude.Pitch.DecimalDegrees, 9);
            Assert.Equal(58.1, position.Working.Lat.DecimalDegrees, 9);
            Assert.Equal(5.2, position.Working.Lon.DecimalDegrees, 9);
            Assert.Equal(-12.5, position.Altitude.Metres, 9);
        }

        [Fact]
        public void UsblSentenceGivesTheBeaconFix()
        {
            var usbl = new IxSeaUsblDataSentence(TimeSpan.FromSeconds(5), Split("$PIXSE,USBIN_,58.10000000,5.20000000,-95.0,0.2,123456.789000,2,B12"), Identity);

            Assert.Equal(58.1, usbl.WorkingGeographic2D.Lat.DecimalDegrees, 9);
            Assert.Equal(5.2, usbl.WorkingGeographic2D.Lon.DecimalDegrees, 9);
            Assert.Equal(-95.0, usbl.Height.Metres, 9);
            Assert.Equal(UsblBeacon.USBL2, usbl.UsblBeacon);
            Assert.Equal("B12", usbl.BeaconCode);
            Assert.Equal(new TimeSpan(0, 12, 34, 56, 789), usbl.ValidityTime);
        }

        [Fact]
        public void BadChecksumAndShortSentencesAreRefused()
        {
            Assert.False(NmeaSentence.IsChecksumValid("$PIXSE,ATITUD,1.250,-0.500*00"));
            Assert.Throws<ArgumentOutOfRangeException>(() => new IxSeaAttitudeDataSentence(TimeSpan.Zero, Split("$PIXSE,ATITUD")));
            Assert.Throws<ArgumentOutOfRangeException>(() => new IxSeaUsblDataSentence(TimeSpan.Zero, Split("$PIXSE,USBIN_,58.1,5.2"), Identity));
        }
    }
}
