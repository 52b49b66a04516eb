/*
 * Checks the power and gain lookup for distances that fall between grid rows. Also checks that a
 * saved PowerGainSetup reloads its sub-millisecond times under a comma-decimal culture.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Xml.Linq;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Units;
using Xunit;

namespace ElleVo.Acoustics.Tests
{
    public class PowerGainTests
    {
        [Fact]
        public void OffGridDistancesUseTheNextGridRow()
        {
            // 300 m and 1999.9 m lie below 500 m and 2000 m, so the omni result must match the
            // 500/2000 row on navigation power, gain and receive wait. The transceiver lookup is
            // only checked for a result.
            var omni = PowerGainService.PowerGainFromMaxDistances6GOmni(Length.FromMetres(300), Length.FromMetres(1999.9));
            var transceiver = PowerGainService.PowerGainFromMaxDistancesTransceiver(Length.FromMetres(300), Length.FromMetres(1999.9));
            var onGrid = PowerGainService.PowerGainFromMaxDistances6GOmni(Length.FromMetres(500), Length.FromMetres(2000));

            Assert.NotNull(omni);
            Assert.Equal((onGrid.NavigationPowerLevel, onGrid.LinearGain, onGrid.ReceiveWaitTime), (omni.NavigationPowerLevel, omni.LinearGain, omni.ReceiveWaitTime));
            Assert.NotNull(transceiver);
        }

        [Fact]
        public void SavedSetupReloadsUnderACommaDecimalCulture()
        {
            // At 10000 ticks per millisecond, 16005000 ticks is 1600.5 ms and 1005000 ticks is
            // 100.5 ms. The assertions fail if the reload drops the half millisecond.
            var setup = new PowerGainSetup { ReceiverWait = TimeSpan.FromTicks(16005000), BlockingPeriod = TimeSpan.FromTicks(1005000) };
            var saved = setup.ToXElement("PowerGainSetup").ToString();

            // Saving comes before the culture switch, so only the reload runs under de-DE.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var loaded = new PowerGainSetup(XElement.Parse(saved));

                Assert.Equal(TimeSpan.FromMilliseconds(1600.5), loaded.ReceiverWait);
                Assert.Equal(TimeSpan.FromMilliseconds(100.5), loaded.BlockingPeriod);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
