/*
 * Parses an ASCII ensemble text through AsciiEnsemble and checks that its ADCP profile section is
 * earth-referenced. It also checks that the first depth cell's first velocity is the east value,
 * converted from mm/s to m/s.
 */
using System;
using System.Text;
using ElleVo.IO.TrdiPD4.Models;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.Trdi.Tests
{
    public class AsciiEnsembleTests
    {
        [Fact]
        public void ProfileOfEastNorthUpErrorVelocitiesIsEarthReferenced()
        {
            // One depth cell: east 100, north 200, up 10, error 5 mm/s; data rows start with a space.
            var text = "0 1 2023 1 2 3 4 5\n" +
                       "1 1 4 1 1 100 200 10 5\n 100 200 10 5\n" +
                       "2 1 4 1 1\n 100 100 100 100\n" +
                       "3 1 4 1 1\n 50 50 50 50\n" +
                       "4 1 4 1 1\n 100 100 100 100\n" +
                       "5 1 4 1 1\n 0 0 0 0\n" +
                       "6 0 1 0 1 1 100 50 1 0 0 0 64 2000 0 0 0 9000 1000 0 0 0 35 1500\n" +
                       "7 0 4\n" +
                       "8 0 0 0 0 0 0";
            var data = Encoding.ASCII.GetBytes(text);

            // The text and its ASCII bytes are both passed, with offset 0 and the full byte length
            // as the window over the data.
            var section = new AsciiEnsemble(TimeSpan.Zero, text, data, 0, data.Length).AdcpProfileSection;

            Assert.Equal(CoordinateSystemType.Earth, section.CoordinateSystem);
            // Vel1 is the east value 100 mm/s read as 0.1 m/s, compared to 6 decimal places.
            Assert.Equal(0.1, section.DepthCells[0].Vel1, 6);
        }
    }
}
