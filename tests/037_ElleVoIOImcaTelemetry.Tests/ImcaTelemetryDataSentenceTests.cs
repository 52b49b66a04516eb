/*
 * Checks how a proprietary $PIMCA telemetry sentence is decoded after being split on commas and
 * '*'. After the descriptor and the time, each letter of the second field selects a block of
 * fields, and the blocks are read in the order of the letters. The tests cover where fields land,
 * dot decimals under a comma culture, a block that follows auxiliary strings, and what short input
 * does.
 */
using System;
using System.Globalization;
using System.Threading;
using ElleVo.IO.ImcaTelemetry.DataSentences;
using Xunit;

namespace ElleVo.IO.ImcaTelemetry.Tests
{
    // The decode strategy takes WGS84 from Geodesy.Instance, which needs the geodetic database;
    // the sentence is decoded here as the strategy splits it.
    public class ImcaTelemetryDataSentenceTests
    {
        /// <summary>
        /// Splitting on '*' as well leaves the checksum text as the last field. A sentence that
        /// runs out of block fields therefore meets "00" there.
        /// </summary>
        private static string[] Split(string line) => line.Split(',', '*');

        [Fact]
        public void BlocksAreReadInTheOrderOfTheTypeLetters()
        {
            var sentence = new ImcaTelemetryDataSentence(TimeSpan.Zero,
                Split("$PIMCA,PKH,ROV1,123045.50,59.5,10.25,-120.5,0.3,1,0,LINE1,1234.5,-2.5,275.5*00"));

            Assert.Equal("ROV1", sentence.Descriptor);
            // 123045.50 is hhmmss.ss, which gives 12 h 30 min 45.50 s.
            Assert.Equal(new TimeSpan(0, 12, 30, 45, 500), sentence.ImcaMessageTime);
            Assert.Equal(59.5, sentence.Latitude.DecimalDegrees, 9);
            Assert.Equal(10.25, sentence.Longitude.DecimalDegrees, 9);
            Assert.Equal(-120.5, sentence.Height.Metres, 9);
            Assert.Equal("LINE1", sentence.LineName);
            Assert.Equal(1234.5, sentence.Kp.Metres, 9);
            Assert.Equal(275.5, sentence.Heading.DecimalDegrees, 9);
        }

        [Fact]
        public void PointDecimalsAreReadInACommaCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes decimals with a comma. The finally block puts the thread's culture
            // back, so later tests on this thread run as before.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var sentence = new ImcaTelemetryDataSentence(TimeSpan.Zero,
                    Split("$PIMCA,PH,ROV1,123045.50,59.5,10.25,-120.5,0.3,1,0,275.5*00"));

                Assert.Equal(new TimeSpan(0, 12, 30, 45, 500), sentence.ImcaMessageTime);
                Assert.Equal(59.5, sentence.Latitude.DecimalDegrees, 9);
                Assert.Equal(275.5, sentence.Heading.DecimalDegrees, 9);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void BlockAfterAuxiliaryStringsIsReadFromItsOwnField()
        {
            // The count field 2 makes the next two fields auxiliary strings, so the H block starts
            // at 90.5.
            var sentence = new ImcaTelemetryDataSentence(TimeSpan.Zero, Split("$PIMCA,XH,ROV1,123045,2,a,b,90.5*00"));

            Assert.Equal(new[] { "a", "b" }, sentence.AuxiliaryDataStrings);
            Assert.Equal(90.5, sentence.Heading.DecimalDegrees, 9);
        }

        [Fact]
        public void ShortSentenceIsRejectedAndShortBlockEndsParsing()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => new ImcaTelemetryDataSentence(TimeSpan.Zero, Split("$PIMCA,P,ROV1")));

            // H takes 90.0. The P block then finds only 59.5 and the checksum field, which is too
            // few, so latitude is left invalid instead of throwing.
            var sentence = new ImcaTelemetryDataSentence(TimeSpan.Zero, Split("$PIMCA,HP,ROV1,123045,90.0,59.5*00"));

            Assert.Equal(90.0, sentence.Heading.DecimalDegrees, 9);
            Assert.False(sentence.Latitude.IsValid);
        }
    }
}
