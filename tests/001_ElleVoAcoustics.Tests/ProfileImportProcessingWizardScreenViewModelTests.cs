/*
 * Tests that the processing wizard's internal page view models write what the user set back to the
 * settings object they were built on. Each test looks up the page type by name in the assembly of
 * ProcessingSpec, constructs it around a settings object, sets properties by reflection, invokes
 * Save, and then reads the settings.
 */
using System;
using System.Linq;
using ElleVo.Acoustics.Models;
using ElleVo.Common.SeaWaterCalcs;
using ElleVo.Common.Units;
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
            // GetType returns null when the name does not match, and CreateInstance then throws,
            // so a renamed page fails here.
            var pageType = typeof(ProcessingSpec).Assembly.GetType("ElleVo.Acoustics.ViewModels.ProfileImportProcessingWizardScreenViewModel");
            var page = Activator.CreateInstance(pageType, spec);
            // A method other than the starting B7 is chosen so that the assert can tell a saved
            // value from one that was left unchanged.
            var picked = GeopotentialMethodBase.GeopotentialCtdMethods.First(m => m.Code != "B7");

            pageType.GetProperty("GeopotentialCtdMethod").SetValue(page, picked);
            pageType.GetMethod("Save").Invoke(page, null);

            Assert.Equal(picked.Code, spec.GeopotentialCtdMethodCode);
        }

        [Fact]
        public void TargetDepthEnteredOnTheExtensionPageIsSaved()
        {
            // The extension page and its settings are internal to the module, so they are reached by reflection.
            var assembly = typeof(ProcessingSpec).Assembly;
            var settingsType = assembly.GetType("ElleVo.Acoustics.Models.SvImportSettings");
            var settings = Activator.CreateInstance(settingsType);
            var pageType = assembly.GetType("ElleVo.Acoustics.ViewModels.ProfileExtensionWizardScreenViewModel");
            var page = Activator.CreateInstance(pageType, settings);

            // The two depths differ, so a Save that swapped them would fail.
            pageType.GetProperty("MaximumDepth").SetValue(page, Length.FromMetres(1000));
            pageType.GetProperty("NewMaximumDepth").SetValue(page, Length.FromMetres(1500));
            pageType.GetMethod("Save").Invoke(page, null);

            Assert.Equal(Length.FromMetres(1000), settingsType.GetProperty("MaximumDepth").GetValue(settings));
            Assert.Equal(Length.FromMetres(1500), settingsType.GetProperty("NewMaximumDepth").GetValue(settings));
        }
    }
}
