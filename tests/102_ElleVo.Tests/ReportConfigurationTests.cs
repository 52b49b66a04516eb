/*
 * Sets three report plot options, writes them with ToXElement, reads them into a fresh
 * configuration with FromXElement, and checks both the set and the unset options.
 */
using System.Xml.Linq;
using ElleVo.UsblCal.Reports;
using Xunit;

namespace ElleVo.UsblCal.Tests
{
    /// <summary>
    /// The report's options (IUsblCalReportConfiguration) as the project file stores them.
    /// </summary>
    public class ReportConfigurationTests
    {
        [Fact]
        public void ChosenPlotsSurviveTheProjectFile()
        {
            IUsblCalReportConfiguration config = new ReportConfiguration
            {
                IncludeAfterMap = true,
                IncludeAfterSlantRangeResidualHistogram = true,
                IncludeBeforeUsblResidualTimeSeries = true
            };
            var element = config.ToXElement("UsblCalReport");

            IUsblCalReportConfiguration back = new ReportConfiguration();
            // Going through the element's text mirrors a saved project file, so the read works
            // only from what was written out.
            back.FromXElement(XElement.Parse(element.ToString()));

            Assert.True(back.IncludeAfterMap);
            Assert.True(back.IncludeAfterSlantRangeResidualHistogram);
            Assert.True(back.IncludeBeforeUsblResidualTimeSeries);
            // Options left unset must still read back false.
            Assert.False(back.IncludeBeforeMap);
            Assert.False(back.IncludeAfterBeaconHistogram);
        }
    }
}
