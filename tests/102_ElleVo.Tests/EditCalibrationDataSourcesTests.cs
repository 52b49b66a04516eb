/*
 * Checks that the calibration data-source editor, opened on a saved configuration, selects the
 * matching objects held in the available data instead of the saved copies. The calculation is
 * saved by its Id, and the heading source is saved as a new reference built from the chosen one.
 */
using System;
using ElleVo.UsblCal.Models;
using ElleVo.UsblCal.ViewModels;
using Xunit;

namespace ElleVo.UsblCal.Tests
{
    /// <summary>
    /// The editor of a calibration's vessel calculation and data sources.
    /// </summary>
    public class EditCalibrationDataSourcesTests
    {
        [Fact]
        public void EditorOpensOnTheSavedSelection()
        {
            var first = new VesselCalc(Guid.NewGuid(), "First");
            var second = new VesselCalc(Guid.NewGuid(), "Second");
            // With two heading sources, the second one is a real choice: picking the first would
            // fail the last assert.
            second.Heading.Add(new VesselDataSourceReference(Guid.NewGuid()) { Name = "Gyro 1" });
            second.Heading.Add(new VesselDataSourceReference(Guid.NewGuid()) { Name = "Gyro 2" });
            var saved = new UsblCalControlConfig { VesselCalcId = second.Id, HeadingVesselDataSource = new VesselDataSourceReference(second.Heading[1]) };

            var editor = new EditCalibrationDataSourcesViewModel(saved, new AvailableUsblCalData(new[] { first, second }, new UsblDataSourceReference[0], new AvailableBeaconInfo[0]));

            Assert.Same(second, editor.Calculation);
            // Assert.Same needs the very object in the list, not the copy held by the saved
            // configuration.
            Assert.Same(second.Heading[1], editor.HeadingSource);
        }
    }
}
