/*
 * Checks PolyglotServerConfig's XML persistence and enabled state. Settings written by ToXElement
 * come back equal through the XElement constructor. An element with no children gives the default
 * settings. Disable switches the configuration off. The round trip also shows the config's
 * IsEnabled reads true when Redis is enabled and Mongo is not.
 */
using System.Xml.Linq;
using Xunit;

namespace ElleVo.Framework.Tests
{
    public class ServerConfigTests
    {
        [Fact]
        public void ServerConfigSurvivesTheXmlRoundTrip()
        {
            var config = new PolyglotServerConfig();
            config.RedisSettings.ConnectionString = "redis.example:6380";
            config.RedisSettings.IsEnabled = true;
            config.RedisSettings.PreferSlave = true;
            // Mongo gets a connection string but stays disabled, so the round trip is checked to
            // keep Redis enabled and Mongo disabled each on its own.
            config.MongoSettings.ConnectionString = "mongodb://db.example:27018";

            // The element goes through its text form and is parsed back, so the restore reads
            // serialized XML rather than the same XElement object.
            var xml = config.ToXElement("Servers").ToString();
            var restored = new PolyglotServerConfig(XElement.Parse(xml));

            Assert.Equal(config, restored);
            Assert.Equal("redis.example:6380", restored.RedisSettings.ConnectionString);
            Assert.True(restored.RedisSettings.PreferSlave);
            Assert.True(restored.IsEnabled);
            Assert.False(restored.MongoSettings.IsEnabled);
        }

        [Fact]
        public void MissingElementsKeepTheDefaultServers()
        {
            var restored = new PolyglotServerConfig(new XElement("Servers"));

            Assert.Equal(new PolyglotServerConfig(), restored);
            // With no child elements, the defaults include the Redis connection string
            // localhost:6379.
            Assert.Equal("localhost:6379", restored.RedisSettings.ConnectionString);
        }

        [Fact]
        public void DisableTurnsBothServersOff()
        {
            var config = new PolyglotServerConfig();
            // Both servers start enabled, so the assertion shows Disable clears the enabled state
            // that the config reports.
            config.RedisSettings.IsEnabled = true;
            config.MongoSettings.IsEnabled = true;

            config.Disable();

            Assert.False(config.IsEnabled);
        }
    }
}
