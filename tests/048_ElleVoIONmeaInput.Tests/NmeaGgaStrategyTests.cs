using System;
using ElleVo.Common.Helpers;
using ElleVo.Geodetics;
using ElleVo.IO.NmeaInput.Models;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.NmeaInput.Tests
{
    public class NmeaGgaStrategyTests
    {
        // 30°N 87°W: on the central meridian of WGS 84 / UTM zone 16N, the default working system.
        private const string Gga = "$GPGGA,120000.00,3000.0000,N,08700.0000,W,1,08,0.9,10.0,M,-25.0,M,,*6B";

        // The default geodesy is built from the shipped EPSG database (through the SQL Server Compact stand-in).
        [PresentationCoreFact]
        public void GgaOnTheCentralMeridianGivesTheFalseEasting()
        {
            Assert.True(NmeaSentence.IsChecksumValid(Gga));
            GeodesyUnitTestFactory.Init();

            var strategy = new NmeaGgaStrategy(new UniqueCategory("Test"));
            Geographic2DObservation working = null;
            strategy.WorkingSource.NewObservation += (s, e) => working = e.Observation;

            var fields = Gga.Substring(0, Gga.IndexOf('*')).Split(',');
            Assert.True(strategy.Decode(TimeSpan.FromSeconds(10), fields, System.Text.Encoding.ASCII.GetBytes(Gga + "\r\n")));

            Assert.Equal(500000.0, working.Easting.Metres, 3);
            strategy.Dispose();
        }
    }
}
