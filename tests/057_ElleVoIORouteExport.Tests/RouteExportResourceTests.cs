using ElleVo.IO.RouteExport.LocalizedResources;
using Xunit;

namespace ElleVo.IO.RouteExport.Tests
{
    /// <summary>
    /// The export itself (RouteExport.ExportRoute) is not tested: the device holds a
    /// ResourceDictionary field and does not load under Mono, and the export nodes need
    /// Geodesy.Instance's working CRS. This checks that the dialog's texts are embedded under the
    /// name that Strings asks for.
    /// </summary>
    public class RouteExportResourceTests
    {
        [Fact]
        public void DialogTextsResolve()
        {
            Assert.Equal("Export route", Strings.ExportRoute);
            Assert.Equal("Create pipeline...", Strings.CreatePipeline);
        }
    }
}
