/*
 * Checks how the INS provider settings load from XML. A GPS provider keeps its default quality
 * when that element is absent. A DVL provider writes back the horizontal velocity source it
 * loaded.
 */
using System;
using System.Xml.Linq;
using ElleVo.Geodetics;
using ElleVo.IO.IxBlueIns.Models;
using Xunit;

namespace ElleVo.IO.IxBlueIns.Tests
{
    public class ProviderSettingsTests
    {
        [Fact]
        public void GpsQualityKeepsItsDefaultWhenNotSaved()
        {
            var gps = new GpsDataProvider(new Reprojector(c => c, 4326, 4326, "Test"));

            // PT1S is an XML duration of one second. No GpsQuality element is given.
            gps.FromXElement(new XElement("Gps", new XElement("Latency", "PT1S")));

            Assert.Equal(GpsQuality.Differential, gps.GpsQuality);
            Assert.Equal(TimeSpan.FromSeconds(1), gps.Latency);
        }

        [Fact]
        public void DvlSourceSurvivesSaveAndLoad()
        {
            var id = Guid.NewGuid();
            var saved = new XElement("Dvl", new XElement("VelocityHorizontalDataSource",
                new XElement("Item", new XAttribute("Id", id), new XAttribute("Name", "Log"))));
            var dvl = new DvlDataProvider();

            dvl.FromXElement(saved);

            // The ?. chain turns a missing element into a null Guid, so the assertion fails
            // instead of throwing.
            var item = dvl.ToXElement("Dvl").Element("VelocityHorizontalDataSource")?.Element("Item");
            Assert.Equal(id, (Guid?)item?.Attribute("Id"));
        }
    }
}
