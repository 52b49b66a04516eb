/*
 * Checks Force formatting under German culture. The "G" format groups thousands with a dot and
 * shows two decimals after a comma. The CSV string still writes a decimal point when the thread
 * culture is German.
 */
using System.Globalization;
using System.Threading;
using ElleVo.Common.Units;
using Xunit;

namespace ElleVo.Common.Tests
{
    public class ForceTests
    {
        private static readonly CultureInfo German = CultureInfo.GetCultureInfo("de-DE");

        [Fact]
        public void GeneralFormatGroupsAndShowsTwoDecimalsInTheCulture()
        {
            Assert.StartsWith("1.234,50 ", new Force(1234.5, ForceUnit.N).ToString("G", German));
        }

        [Fact]
        public void CsvValueKeepsItsDecimalsUnderADecimalCommaCulture()
        {
            var previous = Thread.CurrentThread.CurrentCulture;
            try
            {
                // The thread culture changes only inside try and is restored in finally, so other
                // tests keep their culture.
                Thread.CurrentThread.CurrentCulture = German;
                var force = new Force(12.5, ForcePreferences.DisplayForceUoM);
                // 12.5 is built in DisplayForceUoM, the display unit itself, so no conversion
                // changes the digits and it shows as 12.50.
                Assert.Equal("12.50", force.ToForceDisplayValueCsvString());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = previous;
            }
        }
    }
}
