/*
 * Builds a chart series from a sound velocity profile, plotting the calculated velocity of each
 * in-use sample against elevation or pressure. Axis titles use the display units chosen in the
 * unit preferences.
 */
using System.Linq;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Charts.Behaviors;
using ElleVo.Common.Charts.ViewModels;
using Caliburn.Micro;
using ElleVo.Common.Units;

namespace ElleVo.Acoustics.ViewModels
{
    internal class CalcSoundVelocitySeriesViewModel : SeriesViewModel
    {
        public CalcSoundVelocitySeriesViewModel(SoundVelocityProfile soundVelocityProfile, YAxisOption yaxisOption, string title = null)
        {
            // Only the pressure option flips the Y axis. Any option other than Elevation or
            // Pressure makes the Helpers calls throw ArgumentOutOfRangeException.
            InvertYAxis = (yaxisOption == YAxisOption.Pressure);
            YPath = Helpers.YPath(yaxisOption);
            YAxisTitle = Helpers.YAxisTitle(yaxisOption);
            XPath = "CalcVelocity";
            SeriesTitle = title ?? "Calculated Sound Velocity";
            XAxisTitle = "Calc Sound Velocity (" + SpeedPreferences.DisplaySoundVelocityUnitAbbreviation + ")";
            SeriesType = SeriesType.ScatterSplineSeries;
            MarkerType = MarkerType.Circle;
            Items = new BindableCollection<ValueSoundVelocity>();
            // Samples with IsUsed false are skipped. Items is filled only here, so later profile
            // edits need a new series.
            Items.AddRange(soundVelocityProfile.Where(s => s.IsUsed).Select(s => s.GetValues()));
            Source = Items;
        }

        public BindableCollection<ValueSoundVelocity> Items { get; private set; }
    }
}
