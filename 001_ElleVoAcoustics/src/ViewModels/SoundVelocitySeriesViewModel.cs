/*
 * Builds a chart series from a sound velocity profile, plotting the measured velocity of each used
 * sample against elevation or pressure, with titles in the display units.
 */
using System.Linq;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Charts.Behaviors;
using ElleVo.Common.Charts.ViewModels;
using Caliburn.Micro;
using ElleVo.Common.Units;

namespace ElleVo.Acoustics.ViewModels
{
    internal class SoundVelocitySeriesViewModel : SeriesViewModel
    {
        public SoundVelocitySeriesViewModel(SoundVelocityProfile soundVelocityProfile, YAxisOption yaxisOption, string title = null)
        {
            // Pressure flips the Y axis. Options other than Elevation or Pressure throw inside
            // Helpers.
            InvertYAxis = (yaxisOption == YAxisOption.Pressure);
            YPath = Helpers.YPath(yaxisOption);
            YAxisTitle = Helpers.YAxisTitle(yaxisOption);
            XPath = "Velocity";
            SeriesTitle = title ?? "Sound Velocity";
            XAxisTitle = "Sound Velocity (" + SpeedPreferences.DisplaySoundVelocityUnitAbbreviation + ")";
            SeriesType = SeriesType.ScatterSplineSeries;
            MarkerType = MarkerType.Circle;
            Items = new BindableCollection<ValueSoundVelocity>();
            // Samples are filtered on IsUsed and projected through GetValues. The list is filled
            // once here.
            Items.AddRange(soundVelocityProfile.Where(s => s.IsUsed).Select(s => s.GetValues()));
            Source = Items;
        }

        public BindableCollection<ValueSoundVelocity> Items { get; private set; }
    }
}
