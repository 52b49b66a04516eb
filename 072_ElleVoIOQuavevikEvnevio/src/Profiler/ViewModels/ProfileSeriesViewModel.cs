/*
 * Draws one head's imaging scan as a scatter of points, with azimuth in degrees on X and range on
 * Y. Update rebuilds the whole point list only when it is handed a different observation, and a
 * null clears the chart.
 */
namespace ElleVo.IO.QuavevikEvnevio.Profiler.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using ElleVo.Common.Charts.Behaviors;
    using ElleVo.Common.Charts.ViewModels;
    using ElleVo.Common.ViewModel;
    using ElleVo.NavViewCore.Observations;

    internal class ProfileSeriesViewModel : SeriesViewModel
    {
        /// <summary>
        /// Last observation drawn; Update compares against it by reference to skip redundant
        /// redraws.
        /// </summary>
        private ImagingObservation observation;

        public ProfileSeriesViewModel()
        {
            Profile = new AddRangeObservableCollection<Point>();
            Source = Profile;
            SeriesType = SeriesType.ScatterSeries;
            MarkerType = MarkerType.Pentagram;
            XPath = "X";
            XMinimumValue = 0;
            XMaximumValue = 360;
            XInterval = 15;
            YPath = "Y";
            YMinimumValue = 0;
            YMaximumValue = double.NaN;
        }

        public ProfileSource ProfileSource { get; set; }
        public AddRangeObservableCollection<Point> Profile { get; private set; }

        public void Update(ImagingObservation item)
        {
            if (item == observation)
            {
                return;
            }

            // A null empties the plot but leaves the stored observation as it was.
            if (item == null)
            {
                Profile.Clear();
                return;
            }

            var points = new List<Point>(item.SphericalRange.Count);
            for (int i = 0; i < item.SphericalRange.Count; i++)
            {
                // Azimuth is converted from radians to degrees to match the 0 to 360 X axis, so an
                // azimuth of pi/2 plots at 90.
                points.Add(new Point(item.GetSphericalAzimuth(i)*180 / System.Math.PI, item.SphericalRange[i]));
            }

            Profile.Reset(points);

            observation = item;
        }
    }
}
