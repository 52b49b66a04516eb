/*
 * Keeps one scatter series per profile source. The series is created on the first update for that
 * source, and later observations are forwarded to it.
 */
namespace ElleVo.IO.QuavevikEvnevio.Profiler.ViewModels
{
    using System.Linq;
    using System.Windows.Media;
    using ElleVo.Common.Charts.Behaviors;
    using ElleVo.Common.Charts.ViewModels;
    using ElleVo.Common.Units;
    using ElleVo.NavViewCore.Observations;

    /// <summary>
    /// ProfilesViewModel is the view model for <see cref="ProfilesView" />
    /// </summary>
    /// <seealso cref="MultiSeriesViewModel" />
    internal class ProfilesViewModel : MultiSeriesViewModel
    {

        public ProfilesViewModel()
        {

        }

        public void Update(ProfileSource source, ImagingObservation data)
        {
            // Series are matched by source, so this method adds at most one series per head.
            var profileSeries = SeriesSource.OfType<ProfileSeriesViewModel>().FirstOrDefault(i => i.ProfileSource == source);
            if (profileSeries != null)
            {
                profileSeries.Update(data);
            }
            else
            {
                // Any source other than Master gets the Slave title and a red marker; Master is
                // drawn yellow-green.
                var series = new ProfileSeriesViewModel
                {
                    ProfileSource = source,
                    SeriesTitle = ProfileSource.Master == source ? "Master" : "Slave",
                    MarkerType = MarkerType.Diamond,
                    MarkerBrush = ProfileSource.Master == source ? Brushes.YellowGreen : Brushes.Red
                };
                // Update runs even when the data is null, and the new series then starts empty.
                series.Update(data);
                SeriesSource.Add(series);
            }
        }
    }
}
