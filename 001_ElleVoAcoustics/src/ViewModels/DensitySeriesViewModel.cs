/*
 * Builds a chart series from a sound velocity profile, plotting the density of each in-use sample
 * against elevation or pressure. The axis titles carry the current display units.
 */
using System.Linq;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Charts.Behaviors;
using ElleVo.Common.Charts.ViewModels;
using Caliburn.Micro;
using ElleVo.Common.Units;

namespace ElleVo.Acoustics.ViewModels
{
    internal class DensitySeriesViewModel : SeriesViewModel
    {
        public DensitySeriesViewModel(SoundVelocityProfile soundVelocityProfile, YAxisOption yaxisOption, string title = null)
        {
            // The Y axis is inverted only for pressure. Helpers throws for any option other than
            // Elevation or Pressure.
            InvertYAxis = (yaxisOption == YAxisOption.Pressure);
            YPath = Helpers.YPath(yaxisOption);
            YAxisTitle = Helpers.YAxisTitle(yaxisOption);
            XPath = "Density";
            SeriesTitle = title ?? "Density";
            XAxisTitle = "Density (" + DensityPreferences.DisplayDensityUnitAbbreviation + ")";
            SeriesType = SeriesType.ScatterSplineSeries;
            MarkerType = MarkerType.Circle;
            Items = new BindableCollection<ValueSoundVelocity>();
            // Only samples marked IsUsed are added, and this happens once, at construction.
            Items.AddRange(soundVelocityProfile.Where(s => s.IsUsed).Select(s => s.GetValues()));
            Source = Items;
        }

        public BindableCollection<ValueSoundVelocity> Items { get; private set; }
    }
}
