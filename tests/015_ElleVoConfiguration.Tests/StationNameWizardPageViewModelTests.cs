/*
 * Checks when StationNameWizardPageViewModel counts as valid in import mode, using a temporary
 * folder laid out as project, Local, station and Config directories.
 */
using System;
using System.IO;
using ElleVo.Common.Types;
using ElleVo.Configuration.ViewModels;
using Xunit;

namespace ElleVo.Configuration.Tests
{
    public class StationNameWizardPageViewModelTests
    {
        // When importing, the page is valid exactly when a station to import is selected; the
        // typed new-station name does not count.
        [Fact]
        public void ImportIsValidOnlyWithASelectedStation()
        {
            var root = Path.Combine(Path.GetTempPath(), "h49-import-" + Guid.NewGuid().ToString("N"));
            try
            {
                // The test expects the view model to find S1 as a station to import from the
                // P1/Local/S1/Config layout.
                Directory.CreateDirectory(Path.Combine(root, "P1", "Local", "S1", "Config"));
                // The typed name is empty here, yet the page is valid because a station is present
                // to select.
                var withStation = new StationNameWizardPageViewModel("", root, StationSelectOptions.ProjectAndStation) { IsImportStation = true };
                Assert.True(withStation.IsValid);

                // Removing Local leaves P1 with no station, so even the typed name "Station" must
                // give an invalid page.
                Directory.Delete(Path.Combine(root, "P1", "Local"), true);
                var noStation = new StationNameWizardPageViewModel("Station", root, StationSelectOptions.ProjectAndStation) { IsImportStation = true };
                Assert.False(noStation.IsValid);
            }
            finally
            {
                // The finally block removes the folder even when an assertion fails.
                Directory.Delete(root, true);
            }
        }
    }
}
