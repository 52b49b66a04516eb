/*
 * Writes a quick fix query config to an XElement and loads it into a fresh instance, checking that
 * the description is carried across.
 */
using ElleVo.DataArchive.QuickFix.Models;
using Xunit;

namespace ElleVo.DataArchive.Tests
{
    public class QuickFixQueryConfigTests
    {
        [Fact]
        public void DescriptionSurvivesTheXmlRoundTrip()
        {
            var config = new QuickFixQueryConfig { Name = "Daily", Description = "Fixes of the day" };

            var loaded = new QuickFixQueryConfig();
            loaded.FromXElement(config.ToXElement("QueryConfig"));

            Assert.Equal("Fixes of the day", loaded.Description);
        }
    }
}
