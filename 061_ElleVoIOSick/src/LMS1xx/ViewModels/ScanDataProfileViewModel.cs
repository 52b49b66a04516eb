/*
 * Turns scan data into chart series, one line series per 16-bit output channel content, plotted as
 * angle against sample value. ScanDataProfileViewModel.Update finds the existing series for each
 * channel's Content or creates one, and each Channel16BitSeriesViewModel rebuilds its points from
 * the channel's start angle, step and samples.
 */
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.ViewModel;
using System.Linq;
using System.Windows;

namespace ElleVo.IO.Sick.LMS1xx.ViewModels
{
    internal class Channel16BitSeriesViewModel : SeriesViewModel
    {
        public Channel16BitSeriesViewModel()
        {
            Profile = new AddRangeObservableCollection<Point>();
            SeriesType = Common.Charts.Behaviors.SeriesType.LineSeries;
            MarkerType = MarkerType.Marker1;
            XPath = "X";
            // X axis spans 0 to 360 with an interval of 5; Y starts at 0 and its maximum is NaN.
            XMinimumValue = 0;
            XMaximumValue = 360;
            XInterval = 5;

            YPath = "Y";
            YMinimumValue = 0;
            YMaximumValue = double.NaN;
            Source = Profile;
        }

        #region Properties

        public OutputChannelContent Content { get; set; }

        public AddRangeObservableCollection<Point> Profile { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Points start at the converted start angle and advance by the converted step, with each
        /// sample divided by 1000; e.g. start 10, step 0.5 and samples 1500, 2000 give (10, 1.5)
        /// and (10.5, 2.0). The whole profile is replaced in one Reset.
        /// </summary>
        public void Update(OutputChannelData16Bit item)
        {
            double angle = SickUtilities.FromSickAngleDouble(item.StartAngle);
            double stepAngle = SickUtilities.FromSickAngleDouble(item.Steps);

            var result = new System.Collections.Generic.List<Point>(item.Data.Count);
            foreach (ushort data in item.Data)
            {
                result.Add(new Point(angle, data / 1000.0));
                angle += stepAngle;
            }

            Profile.Reset(result);
        }


        #endregion
    }

    internal class ScanDataProfileViewModel : MultiSeriesViewModel
    {
        public ScanDataProfileViewModel()
        {
        }

        #region Methods

        /// <summary>
        /// Series are matched by channel Content, so a known content refreshes its series and a new
        /// one appends a series titled with the content name; this method never removes series.
        /// </summary>
        public void Update(ScanData data)
        {
            foreach (OutputChannelData16Bit item in data.ChannelData16Bit)
            {
                Channel16BitSeriesViewModel viewModel = SeriesSource.OfType<Channel16BitSeriesViewModel>().FirstOrDefault(i => i.Content == item.Content);
                if (viewModel != null)
                {
                    viewModel.Update(item);
                    continue;
                }

                var serie = new Channel16BitSeriesViewModel()
                {
                    Content = item.Content,
                    SeriesTitle = item.Content.ToString()
                };
                serie.Update(item);
                SeriesSource.Add(serie);
            }
        }

        #endregion
    }
}
