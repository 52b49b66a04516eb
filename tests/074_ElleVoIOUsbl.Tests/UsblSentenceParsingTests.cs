/*
 * Parses sample sentences of several USBL formats and checks the decoded values. MhiSentence
 * builds a field array that two tests share. The culture test switches the thread to a culture
 * that uses comma decimals, so any parser relying on the current culture would misread the
 * dot-decimal fields. It restores the saved culture in finally, so later tests on the same thread
 * still see the original culture.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using ElleVo.IO.Usbl.DataSentences;
using Xunit;

namespace ElleVo.IO.Usbl.Tests
{
    public class UsblSentenceParsingTests
    {
        // The 49 fields after the talker, as in "$PSIMMHI,1,1,0,0,A,2013-05-26,16:52:40.440,N,..."
        // with a numeric operational status.
        private static MhiRovDataSentence MhiSentence()
        {
            // Every field starts as "0" so the numeric fields parse; the later lines overwrite
            // only the fields the parser reads as text.
            var split = Enumerable.Repeat("0", 49).ToArray();
            split[4] = "1";
            split[5] = "2013-05-26";
            split[6] = "16:52:40.440";
            // The letter fields at 7, 19 and 35 get "N", and those at 10, 22 and 38 get "E"; a "0"
            // there would not be a hemisphere letter.
            foreach (var i in new[] { 7, 19, 35 }) split[i] = "N";
            foreach (var i in new[] { 10, 22, 38 }) split[i] = "E";
            return new MhiRovDataSentence(TimeSpan.Zero, split);
        }

        [Fact]
        public void MhiSentenceReadsDashedDateAndColonTime()
        {
            var sentence = MhiSentence();

            // The dashed date field and the colon time field combine into a single UTC DateTime.
            Assert.Equal(new DateTime(2013, 5, 26, 16, 52, 40, DateTimeKind.Utc), sentence.UtcTime);
        }

        [Fact]
        public void MhiRovViewModelShowsItsSentence()
        {
            var sentence = MhiSentence();

            Assert.Same(sentence, sentence.ViewModel.DataSentence);
        }

        [Fact]
        public void DotDecimalsParseUnderCommaCulture()
        {
            var saved = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var ptsag = new GapsPtsagDataSentence(TimeSpan.Zero,
                    "$PTSAG,F0012,123015.50,13,12,2026,2,5730.600,S,00315.300,W,1,85.3,1,85.1".Split(','));
                // 5730.600,S is 57 degrees 30.6 minutes: 57 + 30.6 / 60 = 57.51, made negative for
                // south and stored as UsblDataX.
                Assert.Equal(-57.51, ptsag.UsblData.UsblDataX, 9);
                Assert.Equal(85.3, ptsag.UsblData.UsblDataZ, 9);
                // The last field, 85.1, becomes the depth sensor reading in metres, kept apart
                // from the 85.3 Z value.
                Assert.Equal(85.1, ptsag.DepthSensor.Metres, 9);

                var gps = new PsimGpsDataSentence(TimeSpan.Zero, "$PSIMGPS,,U,3666889.39,m,323480.49,m".Split(','));
                Assert.Equal(3666889.39, gps.NorthField, 6);

                var nautronix = new NautronixAsciiDataSentence(TimeSpan.Zero,
                    "13 Dec 2026 12:00:05:250 X:12.5 D:40.25".Split(' '));
                Assert.Equal(12.5, nautronix.UsblData.UsblDataX, 9);
                Assert.Equal(40.25, nautronix.UsblData.UsblDataZ, 9);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }
    }
}
