using System;
using System.Linq;
using ElleVo.Acoustics.Models;
using ElleVo.Common.SeaWaterCalcs;
using Xunit;

namespace ElleVo.Acoustics.Tests
{
    public class ProfileImportProcessingWizardScreenViewModelTests
    {
        [Fact]
        public void GeopotentialMethodPickedOnTheImportPageIsSaved()
        {
            // The import page is internal to the module, so it is reached by reflection.
            var spec = new ProcessingSpec { GeopotentialCtdMethodCode = "B7" };
            // The page is found by its full type name, so a rename or move breaks this only at run
            // time. Its constructor takes the spec.
            var pageType = typeof(ProcessingSpec).Assembly.GetType("ElleVo.Acoustics.ViewModels.ProfileImportProcessingWizardScreenViewModel");
            var page = Activator.CreateInstance(pageType, spec);
            var picked = GeopotentialMethodBase.GeopotentialCtdMethods.First(m => m.Code != "B7");

            // The picked method reaches the spec only when Save is called.
            pageType.GetProperty("GeopotentialCtdMethod").SetValue(page, picked);
            pageType.GetMethod("Save").Invoke(page, null);

            Assert.Equal(picked.Code, spec.GeopotentialCtdMethodCode);
        }
    }
}
