/*
 * Checks AisDataServiceConfig persistence through ToXElement and FromXElement. A full config must
 * read back equal. A partial element must set only the values it contains and leave the rest at
 * the constructor defaults, for example IsPublisher false and MaxRange 5000 m.
 */
using System;
using System.Xml.Linq;
using ElleVo.Ais.Models;
using ElleVo.Common.Units;
using Xunit;

namespace ElleVo.Ais.Tests
{
    /// <summary>
    /// The data service's settings are saved to and read from Ais.xml.
    /// </summary>
    public class AisDataServiceConfigTests
    {
        [Fact]
        public void ConfigIsSavedAndReadBack()
        {
            var config = new AisDataServiceConfig
            {
                IsPublisher = true,
                DataSourceId = Guid.NewGuid(),
                RestrictRange = true,
                PositionId = Guid.NewGuid(),
                MaxTargets = 25,
                MaxRange = Length.FromMetres(12000)
            };

            var read = new AisDataServiceConfig();
            // The element goes through a string and is parsed again, so only the written text
            // carries the values.
            read.FromXElement(XElement.Parse(config.ToXElement("Config").ToString()));

            Assert.True(read.Equals(config));
            Assert.Equal(12000, read.MaxRange.Metres, 9);
        }

        [Fact]
        public void MissingElementsKeepCurrentValues()
        {
            var read = new AisDataServiceConfig();
            read.FromXElement(XElement.Parse("<Config><MaxTargets>7</MaxTargets></Config>"));

            Assert.Equal(7u, read.MaxTargets);
            Assert.False(read.IsPublisher);
            Assert.Equal(5000, read.MaxRange.Metres, 9);
            // The read config differs from a fresh one only by MaxTargets = 7, so this expects
            // Equals to take MaxTargets into account.
            Assert.False(read.Equals(new AisDataServiceConfig()));
        }
    }
}
