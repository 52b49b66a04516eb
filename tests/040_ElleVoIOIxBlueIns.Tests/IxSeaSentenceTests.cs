/*
 * Decodes iXblue PIXSE sentences (attitude, position, USBL, heave, speed sigma and CONFIG
 * replies), builds CONFIG set messages, and runs the SetAsync round trip against EchoRequester,
 * which answers every request with one fixed reply. Data sentences go through Split, which appends
 * a valid checksum and splits the way the driver does; CONFIG replies are split on commas only.
 * The culture tests run under de-DE through InCommaCulture, so both parsing and formatting must
 * use a point.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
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
            // GetChecksum is given the body plus '*', and its result goes after the star, so
            // IsChecksumValid must pass before any field is used.
            var line = body + "*" + NmeaSentence.GetChecksum(body + "*");
            Assert.True(NmeaSentence.IsChecksumValid(line));
            // Because '*' is also a separator, the checksum ends up as the last element, after the
            // data fields.
            return line.Split(',', '*');
        }

        [Fact]
        public void AttitudeAndPositionSentencesGiveTheirValues()
        {
            var attitude = new IxSeaAttitudeDataSentence(TimeSpan.FromSeconds(5), Split("$PIXSE,ATITUD,1.250,-0.500"));
            // Identity leaves coordinates as they were read, so Working equals the raw latitude
            // and longitude.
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
            // Fields after USBIN_: latitude, longitude, height, one further value, validity time
            // as hhmmss.ffffff, beacon number and beacon code.
            var usbl = new IxSeaUsblDataSentence(TimeSpan.FromSeconds(5), Split("$PIXSE,USBIN_,58.10000000,5.20000000,-95.0,0.2,123456.789000,2,B12"), Identity);

            Assert.Equal(58.1, usbl.WorkingGeographic2D.Lat.DecimalDegrees, 9);
            Assert.Equal(5.2, usbl.WorkingGeographic2D.Lon.DecimalDegrees, 9);
            Assert.Equal(-95.0, usbl.Height.Metres, 9);
            Assert.Equal(UsblBeacon.USBL2, usbl.UsblBeacon);
            Assert.Equal("B12", usbl.BeaconCode);
            // 123456.789000 reads as 12 h 34 min 56.789 s.
            Assert.Equal(new TimeSpan(0, 12, 34, 56, 789), usbl.ValidityTime);
        }

        [Fact]
        public void BadChecksumAndShortSentencesAreRefused()
        {
            // *00 is not the checksum of this body.
            Assert.False(NmeaSentence.IsChecksumValid("$PIXSE,ATITUD,1.250,-0.500*00"));
            // Both constructors throw ArgumentOutOfRangeException when given too few fields:
            // ATITUD with no values, and USBIN_ with only two.
            Assert.Throws<ArgumentOutOfRangeException>(() => new IxSeaAttitudeDataSentence(TimeSpan.Zero, Split("$PIXSE,ATITUD")));
            Assert.Throws<ArgumentOutOfRangeException>(() => new IxSeaUsblDataSentence(TimeSpan.Zero, Split("$PIXSE,USBIN_,58.1,5.2"), Identity));
        }

        /// <summary>
        /// Runs body with a culture whose decimal separator is a comma.
        /// </summary>
        private static void InCommaCulture(Action body)
        {
            // Keeps the caller's culture so finally can restore it even when body throws.
            var old = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try { body(); }
            finally { CultureInfo.CurrentCulture = old; }
        }

        [Fact]
        public void RepliesAreReadWithDotDecimalsInACommaCulture()
        {
            InCommaCulture(() =>
            {
                // Replies are split on commas only, so there is no checksum element.
                var lever = new MainLeverArmSentence(TimeSpan.Zero, "$PIXSE,CONFIG,LEVARM,1.25,-0.5,2".Split(','));
                var manpos = new InitialPositionSentence(TimeSpan.Zero, "$PIXSE,CONFIG,MANPOS,58.1,5.2,-12.5".Split(','));
                var depth = new DepthSensorOffsetSentence(TimeSpan.Zero, "$PIXSE,CONFIG,DEPOFS,1.3".Split(','));
                var heave = new IxSeaHeaveDataSentence(TimeSpan.Zero, Split("$PIXSE,HEAVE_,0.1,0.2,-0.3"));
                var sigma = new IxSeaSigmaSpeedDataSentence(TimeSpan.Zero, Split("$PIXSE,STDSPD,0.1,0.2,0.3"));

                Assert.Equal(1.25, lever.Offset.X.Metres, 9);
                Assert.Equal(58.1, manpos.Position.Lat.DecimalDegrees, 9);
                Assert.Equal(-12.5, manpos.Altitude.Metres, 9);
                Assert.Equal(1.3, depth.Offset.Metres, 9);
                Assert.Equal(-0.3, heave.Heave.Metres, 9);
                // SigmaVelocityEast is the second value, 0.2.
                Assert.Equal(0.2, sigma.SigmaVelocityEast.MetersPerSecond, 9);
            });
        }

        [Fact]
        public void SetMessagesUseDotDecimalsInACommaCulture()
        {
            InCommaCulture(() =>
            {
                var offset = new Engineering3D { X = Length.FromMetres(1.25), Y = Length.FromMetres(-0.5), Z = Length.FromMetres(2) };

                // Offsets are written with two decimals: -0.5 becomes -0.50 and 2 becomes 2.00.
                Assert.StartsWith("$PIXSE,CONFIG,LEVARM,1.25,-0.50,2.00*", MainLeverArmSentence.GetMessage(offset));
                // The USBL lever arm adds the beacon as a trailing field, 1 for USBL2.
                Assert.StartsWith("$PIXSE,CONFIG,USBLV_,1.25,-0.50,2.00,1*", UsblLeverArmSentence.GetMessage(UsblBeacon.USBL2, offset));
                Assert.StartsWith("$PIXSE,CONFIG,MANPOS,58.1,5.2,-12.5*", InitialPositionSentence.GetMessage(new Geographic2D(Latitude.FromDegrees(58.1), Longitude.FromDegrees(5.2)), Length.FromMetres(-12.5)));
                // 1.27 is written with one decimal, as 1.3.
                Assert.StartsWith("$PIXSE,CONFIG,DEPOFS,1.3", DepthSensorOffsetSentence.GetMessage(Length.FromMetres(1.27)));
            });
        }

        [Fact]
        public async Task DepthSensorOffsetSetAcceptsTheOneDecimalEcho()
        {
            // The canned reply holds 1.3, the one-decimal value that 1.27 becomes in the set
            // message.
            var unit = new EchoRequester(new DepthSensorOffsetSentence(TimeSpan.Zero, "$PIXSE,CONFIG,DEPOFS,1.3".Split(',')));

            // 500 is the timeout in milliseconds; EchoRequester answers at once anyway.
            var reply = await DepthSensorOffsetSentence.SetAsync(unit, Length.FromMetres(1.27), 500);

            Assert.Equal(1.3, reply.Offset.Metres, 9);
        }

        [Fact]
        public async Task LeverArmSetAcceptsTheTwoDecimalEcho()
        {
            // At two decimals 1.234 goes out as 1.23, which matches this echo.
            var unit = new EchoRequester(new MainLeverArmSentence(TimeSpan.Zero, "$PIXSE,CONFIG,LEVARM,1.23,-0.50,2.00".Split(',')));
            var offset = new Engineering3D { X = Length.FromMetres(1.234), Y = Length.FromMetres(-0.5), Z = Length.FromMetres(2) };

            var reply = await MainLeverArmSentence.SetAsync(unit, offset, 500);

            Assert.Equal(1.23, reply.Offset.X.Metres, 9);
        }

        [Fact]
        public void EmptySigmaSpeedFieldReadsAsInvalid()
        {
            // The empty north field reads as invalid, while the east field after it still decodes.
            var sigma = new IxSeaSigmaSpeedDataSentence(TimeSpan.Zero, Split("$PIXSE,STDSPD,,0.2,0.3"));

            Assert.True(sigma.SigmaVelocityNorth.IsInvalid);
            Assert.Equal(0.2, sigma.SigmaVelocityEast.MetersPerSecond, 9);
        }

        /// <summary>
        /// Stands in for the unit: every request is answered with the given reply.
        /// </summary>
        private sealed class EchoRequester : IIxBlueRequester
        {
            /// <summary>
            /// The sentence returned for every request.
            /// </summary>
            private readonly ConfigSentence reply;
            public EchoRequester(ConfigSentence reply) { this.reply = reply; }
            public TimeSpan DefaultSetMessageTimeout => TimeSpan.FromMilliseconds(500);
            /// <summary>
            /// Ignores the set, query and response arguments and returns the canned reply as an
            /// already completed task.
            /// </summary>
            public Task<ConfigSentence> SendConfigMessageAndGetReplyAsync(string setMessage, string queryMessage, string responseSequence, double timeoutMs) => Task.FromResult(reply);
            /// <summary>
            /// Completes at once without sending anything.
            /// </summary>
            public Task SendConfigMessageNoReplyAsync(string message) => Task.FromResult(0);
            public Task<ConfigSentence> RequestStateAndGetReplyAsync(string queryMessage, string responseSequence, double timeoutMs) => Task.FromResult(reply);
        }
    }
}
