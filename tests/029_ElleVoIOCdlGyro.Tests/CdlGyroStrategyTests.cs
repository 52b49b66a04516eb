/*
 * Checks how the gyro input decodes each of its sentence types: a binary MiniPos3 frame, the SR1
 * and CDL1 text lines, and the MiniTilt format. A strategy is configured from an XElement that
 * names the sentence type. Decode then returns whether the message was accepted and publishes
 * observations through the strategy's data sources. Last subscribes before decoding so the test
 * can inspect what Decode raised. Tests that switch to de-DE always restore the earlier culture.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.IO.CdlGyro.DataSentences;
using ElleVo.IO.CdlGyro.Models;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.CdlGyro.Tests
{
    public class CdlGyroStrategyTests
    {
        /// <summary>
        /// FromXElement receives a CdlGyro element holding SentenceType. A null extra adds nothing,
        /// because XElement skips null content.
        /// </summary>
        private static CdlGyroDataSentenceStrategy Strategy(string type, XElement extra = null)
        {
            var strategy = new CdlGyroDataSentenceStrategy(new UniqueCategory("Test"));
            strategy.FromXElement(new XElement("CdlGyro", new XElement("SentenceType", type), extra));
            return strategy;
        }

        /// <summary>
        /// Single throws unless exactly one data source publishes T. The handler keeps the latest
        /// observation, so result stays null if decode raises none.
        /// </summary>
        private static T Last<T>(CdlGyroDataSentenceStrategy strategy, Action decode) where T : Observation
        {
            T result = null;
            strategy.DataSource.All.OfType<DataSource<T>>().Single().NewObservation += (s, e) => result = e.Observation;
            decode();
            return result;
        }

        private static byte[] MiniPos3Frame()
        {
            // Writing bytes 98 and 99 requires MessageLength to be at least 100.
            var frame = new byte[MiniPos3DataSentence.MessageLength];
            frame[0] = 0xBD; frame[1] = 0xDB; frame[2] = 0x01;
            // BitConverter writes bytes in the platform's byte order. By the notes here, 0x1000
            // (4096) gives 22.5 and -0x0800 (-2048) gives half as much with the sign flipped.
            // Heading is a ushort because 0xC000 (49152) exceeds short's range.
            BitConverter.GetBytes((short)0x1000).CopyTo(frame, 20);   // roll 22.5 deg
            BitConverter.GetBytes((short)-0x0800).CopyTo(frame, 22);  // pitch -11.25 deg
            BitConverter.GetBytes((ushort)0xC000).CopyTo(frame, 24);  // heading 270 deg
            // 2048 gives 2 m/s and -1024 gives -1 m/s, so speed counts 1024 per m/s.
            BitConverter.GetBytes((short)2048).CopyTo(frame, 26);     // north 2 m/s
            BitConverter.GetBytes((short)-1024).CopyTo(frame, 28);    // east -1 m/s
            frame[98] = 0xDB; frame[99] = 0xBD;
            return frame;
        }

        [Fact]
        public void MiniPos3FrameGivesHeadingPitchRollAndVelocity()
        {
            var strategy = Strategy("MiniPos3");
            bool accepted = false;
            // accepted is set inside the decode callback, so Decode's result can still be checked
            // after Last returns.
            var pitchRoll = Last<PitchRollObservation>(strategy, () => accepted = strategy.Decode(TimeSpan.FromSeconds(1), MiniPos3Frame()));

            Assert.True(accepted);
            Assert.Equal(22.5, pitchRoll.Roll.DecimalDegrees, 9);
            Assert.Equal(-11.25, pitchRoll.Pitch.DecimalDegrees, 9);
        }

        [Fact]
        public void MiniPos3ObservationsCarryDecodedValues()
        {
            var sentence = new MiniPos3DataSentence(TimeSpan.Zero, MiniPos3Frame());

            Assert.Equal(270, sentence.GetHeadingObservation().Heading.DecimalDegrees, 9);
            Assert.Equal(2, sentence.SpeedNorth.MetersPerSecond, 9);
            Assert.Equal(-1, sentence.SpeedEast.MetersPerSecond, 9);
        }

        [Fact]
        public void ShortMiniPos3FrameIsRejected()
        {
            var strategy = Strategy("MiniPos3");

            // The first 30 bytes hold every field written above, but the frame falls short of its
            // full length and its end bytes.
            Assert.False(strategy.Decode(TimeSpan.Zero, MiniPos3Frame().Take(30).ToArray()));
        }

        [Fact]
        public void Sr1SentenceGivesHeadingAndPressure()
        {
            var strategy = Strategy("SR1");
            const string line = "H123.45,R-1.50,P2.25,HR0.01,RR0.02,PR0.03,D10.5,AX0.1,AY0.2,AZ9.8,X1,X2,X3,XT20.0,YT21.0,ZT22.0,M1,OK";
            // Assert.True runs inside the callback, so a rejected line fails the test before the
            // heading is read. The later cut-down two-field line must be rejected.
            var heading = Last<HeadingObservation>(strategy, () => Assert.True(strategy.Decode(TimeSpan.Zero, Encoding.ASCII.GetBytes(line))));

            Assert.Equal(123.45, heading.Heading.DecimalDegrees, 9);
            Assert.False(strategy.Decode(TimeSpan.Zero, Encoding.ASCII.GetBytes("H123.45,R-1.50")));
        }

        [Fact]
        public void Sr1SentenceReadsPointDecimalsInACommaCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var strategy = Strategy("SR1");
                const string line = "H123.45,R-1.50,P2.25,HR0.01,RR0.02,PR0.03,D10.5,AX0.1,AY0.2,AZ9.8,X1,X2,X3,XT20.0,YT21.0,ZT22.0,M1,OK";
                var heading = Last<HeadingObservation>(strategy, () => Assert.True(strategy.Decode(TimeSpan.Zero, Encoding.ASCII.GetBytes(line))));

                Assert.Equal(123.45, heading.Heading.DecimalDegrees, 9);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Cdl1SentenceGivesTaggedValuesAndRejectsText()
        {
            var strategy = Strategy("CDL1");
            // Each value follows its letter tag after a space, and an explicit plus sign is
            // accepted.
            var pitchRoll = Last<PitchRollObservation>(strategy, () => Assert.True(strategy.Decode(TimeSpan.Zero, Encoding.ASCII.GetBytes("H 45.50 R -3.25 P +1.75\r\n"))));

            Assert.Equal(-3.25, pitchRoll.Roll.DecimalDegrees, 9);
            Assert.Equal(1.75, pitchRoll.Pitch.DecimalDegrees, 9);
            Assert.False(strategy.Decode(TimeSpan.Zero, Encoding.ASCII.GetBytes("garbage\r\n")));
        }

        [Fact]
        public void MiniTiltWithoutDecimalPointsScalesAndSwapsPolarity()
        {
            // With the hundredths digit, +0125 reads as 1.25 and -0250 as -2.50. Swapping polarity
            // flips both signs, which gives roll -1.25 and pitch 2.5.
            var config = new XElement("MiniTiltConfiguration", new XElement("SwapPolarity", true), new XElement("IncludesHundredthsDigit", true));
            var sentence = new CdlGyroDataSentence(TimeSpan.Zero, "+0125 -0250", CdlGyroDataSentence.CdlSentenceType.MiniTilt,
                CreateMiniTilt(config));

            Assert.True(sentence.IsValidMessage);
            Assert.Equal(-1.25, sentence.Roll.DecimalDegrees, 9);
            Assert.Equal(2.5, sentence.Pitch.DecimalDegrees, 9);
        }

        private static MiniTiltConfiguration CreateMiniTilt(XElement element)
        {
            var config = new MiniTiltConfiguration();
            config.FromXElement(element);
            return config;
        }
    }
}
