/*
 * Draws the seabed profiles of a SeabedProfileViewModel as line series on the view's chart and
 * redraws them whenever the data context changes. Each profile becomes one ScatterLineSeries bound
 * to its points. A profile with an error band gets a second, half-transparent series in the same
 * colour. Every added series carries one shared static tag object. RemoveSeabedProfiles uses that
 * tag to clear only these series, so any other series already on the chart are left in place.
 */
namespace ElleVo.Common.Charts
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Media;

    using ElleVo.Common.Charts.ViewModels;

    using Infragistics.Controls.Charts;
    using MarkerType = Infragistics.Controls.Charts.MarkerType;

    /// <summary>
    /// Interaction logic for SeabedProfileView.xaml
    /// </summary>
    public partial class SeabedProfileView : UserControl
    {
        /// <summary>
        /// Identity marker only: series are matched by reference equality against this object.
        /// </summary>
        private static readonly object mySeriesTag = new object();

        public SeabedProfileView()
        {
            this.InitializeComponent();
            this.AddSeabedProfiles();

            // React to changes in the data context by removing and recreating the chart items. 
            this.DataContextChanged += (o, e) =>
                {
                    this.AddSeabedProfiles();
                };
        }

        /// <summary>
        /// Iterate through the seabed profiles in the associated view model and create a ScatterLineSeries for each of them.
        /// Add the series to the chart.
        /// </summary>
        private void AddSeabedProfiles()
        {
            // Clearing first keeps repeated calls, one per data-context change, from stacking
            // duplicate series.
            this.RemoveSeabedProfiles();

            var model = this.DataContext as SeabedProfileViewModel;

            // A data context that is null or of another type leaves the chart with no profile
            // series.
            if (model != null)
            {
                foreach (var seabedProfile in model.SeabedProfiles)
                {
                    var profileSeries = new ScatterLineSeries()
                    {
                        MarkerType = MarkerType.None,
                        XMemberPath = "X",
                        YMemberPath = "Y",
                        ItemsSource = seabedProfile.Profile,
                        Title = seabedProfile.Name,
                        ToolTip = seabedProfile.Description,
                        Brush = seabedProfile.Brush,
                        XAxis = this.XAxis,
                        YAxis = this.YAxis,
                        UnknownValuePlotting = UnknownValuePlotting.DontPlot,
                        Tag = SeabedProfileView.mySeriesTag
                    };

                    this.XamDataChart.Series.Add(profileSeries);

                    if (seabedProfile.ErrorBandProfile != null)
                    {
                        // Cloning gives a modifiable copy, so lowering its opacity does not alter
                        // the brush used by the main profile line.
                        var c = seabedProfile.Brush.Clone();
                        c.Opacity = 0.5;

                        var errorSeries = new ScatterLineSeries()
                        {
                            MarkerType = MarkerType.None,
                            XMemberPath = "X",
                            YMemberPath = "Y",
                            ItemsSource = seabedProfile.ErrorBandProfile,
                            LegendItemVisibility = System.Windows.Visibility.Collapsed,
                            Title = seabedProfile.Name,
                            Brush = c,
                            XAxis = this.XAxis,
                            YAxis = this.YAxis,
                            UnknownValuePlotting = UnknownValuePlotting.DontPlot,
                            Tag = SeabedProfileView.mySeriesTag
                        };

                        this.XamDataChart.Series.Add(errorSeries);
                    }
                }
            }
        }

        /// <summary>
        /// Remove all series tagged with the seabed profile series tag.
        /// </summary>
        private void RemoveSeabedProfiles()
        {
            // ToList takes a snapshot first, because removing from the Series collection while
            // enumerating it directly would change it mid-enumeration.
            foreach (var s in this.XamDataChart.Series.Where(i => i.Tag == SeabedProfileView.mySeriesTag).ToList())
            {
                this.XamDataChart.Series.Remove(s);
            }
        }
    }
}
