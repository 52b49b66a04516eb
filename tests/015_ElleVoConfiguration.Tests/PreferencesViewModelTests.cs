using System;
using System.Collections.Generic;
using ElleVo.Configuration.ViewModels;
using Xunit;

namespace ElleVo.Configuration.Tests
{
    public class PreferencesViewModelTests
    {
        // The waypoint distance format is its own preference: the screen shows the stored one,
        // an edit to it enables Save, and every edit tells the bound Save control to re-check.
        [Fact]
        public void WaypointDistanceFormatIsShownAndAnEditEnablesSave()
        {
            var configuration = (CurrentConfiguration)Activator.CreateInstance(typeof(CurrentConfiguration), true);
            // The format setters are internal; the stored waypoint format differs from the distance one.
            typeof(Preferences).GetProperty("WaypointDistanceFormat").SetValue(configuration.Preferences, "#,##0.0 u");
            var viewModel = new PreferencesViewModel(configuration);
            var changed = new List<string>();
            viewModel.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            Assert.Equal("#,##0.0 u", viewModel.WaypointDistanceFormat);
            Assert.False(viewModel.CanSave);

            viewModel.WaypointDistanceFormat = "#,##0.000 u";
            Assert.True(viewModel.CanSave);
            Assert.Contains("CanSave", changed);
        }
    }
}
