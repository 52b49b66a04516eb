/*
 * Builds a chart series from a sound velocity profile, plotting the temperature of each used
 * sample against elevation or pressure, with units from the temperature preferences.
 */
using System.Linq;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Charts.Behaviors;
using ElleVo.Common.Charts.ViewModels;
using Caliburn.Micro;
using ElleVo.Common.Units;

namespace ElleVo.Acoustics.ViewModels
{
    internal class TemperatureSeriesViewModel : SeriesViewModel
    {
        public TemperatureSeriesViewModel(SoundVelocityProfile soundVelocityProfile, YAxisOption yaxisOption, string title = null)
        {
            // The Y axis is inverted only for pressure. Helpers throws for any option other than
            // Elevation or Pressure.
            InvertYAxis = (yaxisOption == YAxisOption.Pressure);
            YPath = Helpers.YPath(yaxisOption);
            YAxisTitle = Helpers.YAxisTitle(yaxisOption);
            XPath = "Temperature";
            SeriesTitle = title ?? "Temperature";
            XAxisTitle = "Temperature (" + TemperaturePreferences.DisplayTemperatureUnitAbbreviation + ")";
            SeriesType = SeriesType.ScatterSplineSeries;
            MarkerType = MarkerType.Circle;
            Items = new BindableCollection<ValueSoundVelocity>();
            // Unused samples are skipped. The list is filled once, when the series is created.
            Items.AddRange(soundVelocityProfile.Where(s => s.IsUsed).Select(s => s.GetValues()));
            Source = Items;
        }

        public BindableCollection<ValueSoundVelocity> Items { get; private set; }
    }
}
