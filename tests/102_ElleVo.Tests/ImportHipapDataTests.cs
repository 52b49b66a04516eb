/*
 * Parses HiPaP NMEA sentences through ImportHipapData, SNSData and PPQdata. It checks that times
 * with no fractional part give whole seconds, and that dot decimals read the same under a culture
 * that uses a comma.
 */
using System;
using System.Globalization;
using System.Threading;
using ElleVo.UsblCal.Import;
using Xunit;

namespace ElleVo.UsblCal.Tests
{
    /// <summary>
    /// The HiPaP log's NMEA messages (ZDA, SNS, PPQ), as ImportHipapData reads them.
    /// </summary>
    public class ImportHipapDataTests
    {
        /// <summary>
        /// The time field 101500 is 10:15:00 and the heading field is 135.75; both tests use this
        /// sentence.
        /// </summary>
        private const string Sns = "$PSIMSNS,101500,i,1,1,1.5,-2.25,0.5,135.75,07,E0,0,,0";

        [Fact]
        public void TimesWithoutFractionsAreWholeSeconds()
        {
            // 123045 with day 01, month 03 and year 2024 gives 12:30:45 on 1 March 2024.
            Assert.Equal(new DateTime(2024, 3, 1, 12, 30, 45), ImportHipapData.ParseZDA("$GPZDA,123045,01,03,2024,00,00"));
            Assert.Equal(new TimeSpan(10, 15, 0), new SNSData(Sns).MessageTime);
        }

        [Fact]
        public void DotDecimalsReadTheSameUnderACommaCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as its decimal separator, so a culture-bound parse would misread
            // values such as 180.5.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var ppq = new PPQdata("$PSIMPPQ,B01,07,180.5,95.0,4.0,9.0,0.25,0,0,0");
                // The expected values are the square roots of 4.0 and 0.25 from the sentence.
                Assert.Equal(2.0, ppq.StandardDeviation.Y.Metres, 9);
                Assert.Equal(0.5, ppq.StandardDeviation.Z.Metres, 9);

                Assert.Equal(135.75, new SNSData(Sns).VesselHeading.DecimalDegrees, 9);
            }
            finally
            {
                // Restores the thread's culture even if an assertion fails, so other tests are not
                // affected.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
