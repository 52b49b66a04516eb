/*
 * Reads a beacon reference from an XML element holding only a name and an address, and checks that
 * the missing sigmas fall back to 50 m east, 50 m north and 20 m elevation.
 */
using System.Xml.Linq;
using ElleVo.UsblCal.Models;
using Xunit;

namespace ElleVo.UsblCal.Tests
{
    /// <summary>
    /// A beacon reference as the project file stores it.
    /// </summary>
    public class BeaconReferenceConfigTests
    {
        [Fact]
        public void BeaconWithoutSigmasGetsTheDefaultSigmas()
        {
            var config = new BeaconReferenceConfig(3, XElement.Parse("<BeaconReference><Name>B1</Name><Address>1205</Address></BeaconReference>"));

            // The address is kept as the string "1205".
            Assert.Equal("1205", config.Address);
            Assert.Equal(50, config.StartingBeaconSigmaEast.Metres, 9);
            Assert.Equal(50, config.StartingBeaconSigmaNorth.Metres, 9);
            Assert.Equal(20, config.StartingBeaconSigmaElevation.Metres, 9);
        }
    }
}
