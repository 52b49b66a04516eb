/*
 * Builds the data object a USBL calibration report binds to: text fields, table rows and PNG
 * images of charts. UsblCalReportData.CreateAsync is the only way to get an instance; it fills the
 * text and table collections synchronously, then, when more than one observation was used, renders
 * each chart the report configuration enables. ReportGraphicData hosts a WPF element in a
 * fixed-size Grid, lays it out, yields to the dispatcher and snapshots it to PNG bytes.
 * ScatterCollection wraps that for scatter plots, and disposing walks down the collections to
 * clear each entry's grid so the chart views are detached again.
 */
using ElleVo.Configuration;
using ElleVo.Geodetics;
using ElleVo.UsblCal.LocalizedResources;
using ElleVo.UsblCal.Models;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using System.Windows.Controls;
using ElleVo.Common.Charts;
using ElleVo.Common.Time;
using ElleVo.Common.Charts.Views;

namespace ElleVo.UsblCal.Reports.ViewModels
{
    /// <summary>
    /// Report data object holding the values and rendered graphics used to build a report
    /// </summary>
    public class UsblCalReportData : IDisposable
    {
        /// <summary>
        /// Structure for easier asynchronous initailization since we need to wait on a dispatcher thread to get the graphic
        /// </summary>
        public static async Task<UsblCalReportData> CreateAsync(UsblCalibration cal, ReportConfiguration config)
        {
            
            // The footer combines the configuration revision with today's local date, so two
            // reports built on different days differ only there.
            var data = new UsblCalReportData()
            {
                ReportConfiguration = config,
                ReportTitle = string.Format(Strings.ReportTitleFormat, cal.Name),
                ReportFooter = string.Format(Strings.ReportFooterFormat, config.Revision, ElleVo.Common.Time.TimeController.LocalNow.ToDateUserString())
            };

            // The logo path is stored only when enabled; otherwise ClientLogo stays null.
            if (config.IncludeLogo)
            {
                data.SetClientLogo(config.LogoFilePath);
            }
            // These setters only read the calibration and append to collections the private
            // constructor has already created, so their order among themselves does not matter.
            data.SetFixData(cal);
            data.SetTimeData(cal);
            data.SetDataSourceInfo(cal);
            data.SetStationData(cal);
            data.SetCalResults(cal);
            data.SetBoxinResults(cal);

            // With zero or one used observation no chart is rendered and the graphic collections
            // stay empty. The awaits run one after another, so entries in HistogramData land in
            // the order slant range, beacon, then observation, and TimeSeriesData follows the same
            // order.
            if (cal.UsedObservations > 1)
            {
                await data.AddScatterViewsAsync(cal);
                await data.AddSlantRangeHistogramsAsync(cal);
                await data.AddSlantRangeTimeSeriesAsync(cal);
                await data.AddBeaconHistogramsAsync(cal);
                await data.AddBeaconTimeSeriesAsync(cal);
                await data.AddObsHistogramsAsync(cal);
                await data.AddObsTimeSeriesAsync(cal);
            }
            return data;
        }

        /// <summary>
        /// Private so every instance comes through CreateAsync; creating the collections here lets
        /// the Set and Add methods append without null checks.
        /// </summary>
        private UsblCalReportData()
        {
            HistogramData = new HistogramCollection();
            TimeSeriesData = new TimeSeriesCollection();
            ScatterData = new ScatterCollection();
            BoxinResults = new Collection<ReportBoxinResult>();
            DataSourceInfo = new Collection<DataSourceInfo>();
            CalResults = new Collection<ReportUsblCalResult>();
            StationData = new Collection<ReportStationData>();
        }

        public ReportConfiguration ReportConfiguration { get; set; }
        public string ClientLogo { get; set; }
        public string ReportTitle { get; set; }
        public string ReportFooter { get; set; }
        public string UsblCalName { get; set; }
        public string UsblCalDescription { get; set; }
        public string Datum { get; set; }
        public string Projection { get; set; }
        public string CollectionSummarySectionTitle { get; set; }
        public string DataCollectionStartDateTime { get; set; }
        public string DataCollectionEndDateTime { get; set; }
        public string DataCollectionDateTimeKind { get; set; }
        
        public string NumberPositionObservationsUsed { get; set; }
        public string ResultsSummarySectionTitle { get; set; }
        public string LoggedOrImportedMessage { get; set; }
        public HistogramCollection HistogramData { get; set; }
        public TimeSeriesCollection TimeSeriesData { get; set; }
        public ScatterCollection ScatterData { get; set; }
        public Collection<ReportStationData> StationData { get; set; }
        #region graphics or images
        public byte[] MapImage { get; set; }
        #endregion

        /// <summary>
        /// Each enabled flag adds its own single-plot entry independently, so all three flags give
        /// three entries and none gives an empty ScatterData. ReportConfiguration must be set
        /// before this runs.
        /// </summary>
        public async Task AddScatterViewsAsync(UsblCalibration cal)
        {
            if (ReportConfiguration.IncludeBeforeMap)
            {
                await ScatterData.AddSingleAsync(cal.Graphics.BeforeScatterPlotView, Strings.BeforeBeaconScatterView);
            }
            if (ReportConfiguration.IncludeAfterMap)
            {
                await ScatterData.AddSingleAsync(cal.Graphics.AfterScatterPlotView, Strings.AfterBeaconScatterView);
            }
            if (ReportConfiguration.IncludeVesselPositionMap)
            {
                await ScatterData.AddSingleAsync(cal.Graphics.VesselPositionPlotView, Strings.VesselPositionLabel);
            }
        }

        public async Task AddSlantRangeHistogramsAsync(UsblCalibration cal)
        {
            // Both flags produce one side-by-side entry rather than two singles; exactly one flag
            // produces a single entry with a before or after title; neither adds nothing.
            if (ReportConfiguration.IncludeAfterSlantRangeResidualHistogram && ReportConfiguration.IncludeBeforeSlantRangeResidualHistogram)
            {
                await HistogramData.AddDualAsync(cal.Graphics.BeforeSlantRangeHistogramView, cal.Graphics.AfterSlantRangeHistogramView, Strings.SlantRangeResidualHistograms);
            }
            else if (ReportConfiguration.IncludeBeforeSlantRangeResidualHistogram)
            {
                await HistogramData.AddSingleAsync(cal.Graphics.BeforeSlantRangeHistogramView, Strings.BeforeSlantRangeTitle);
            }
            else if (ReportConfiguration.IncludeAfterSlantRangeResidualHistogram)
            {
                await HistogramData.AddSingleAsync(cal.Graphics.AfterSlantRangeHistogramView, Strings.AfterSlantRangeTitle);
            }
        }

        /// <summary>
        /// Unlike the histograms, the two flags are independent here, so enabling both gives two
        /// separate single entries rather than one combined image.
        /// </summary>
        public async Task AddSlantRangeTimeSeriesAsync(UsblCalibration cal)
        {
            if (ReportConfiguration.IncludeBeforeSlantRangeResidualTimeSeries)
            {
                await TimeSeriesData.AddSingleAsync(cal.Graphics.BeforeSlantRangeTimeSeriesView, Strings.BeforeSlantRangeTimeSeriesTitle);
            }
            if (ReportConfiguration.IncludeAfterSlantRangeResidualTimeSeries)
            {
                await TimeSeriesData.AddSingleAsync(cal.Graphics.AfterSlantRangeTimeSeriesView, Strings.AfterSlantRangeTimeSeriesTitle);
            }
        }

        public async Task AddBeaconHistogramsAsync(UsblCalibration cal)
        {
            var gc = cal.Graphics;
            // Throws before any entry is added when the calibration carries no graphics, so a
            // failure leaves HistogramData unchanged by this call.
            if (gc is null)
            {
                throw new ArgumentNullException();
            }
            // The dual branch adds three entries in the fixed order easting, northing, elevation,
            // each pairing the before and after view for that axis.
            if (ReportConfiguration.IncludeBeforeBeaconHistogram && ReportConfiguration.IncludeAfterBeaconHistogram)
            {
                await HistogramData.AddDualAsync(gc.BeforeBeaconEastingHistogramView, gc.AfterBeaconEastingHistogramView, Strings.BeaconEasting);
                await HistogramData.AddDualAsync(gc.BeforeBeaconNorthingHistogramView, gc.AfterBeaconNorthingHistogramView, Strings.BeaconNorthing);
                await HistogramData.AddDualAsync(gc.BeforeBeaconElevationHistogramView, gc.AfterBeaconElevationHistogramView, Strings.BeaconElevation);
            }
            else if (ReportConfiguration.IncludeBeforeBeaconHistogram)
            {
                await HistogramData.AddSingleAsync(gc.BeforeBeaconEastingHistogramView, Strings.BeforeBeaconEastingTitle);
                await HistogramData.AddSingleAsync(gc.BeforeBeaconNorthingHistogramView, Strings.BeforeBeaconNorthingTitle);
                await HistogramData.AddSingleAsync(gc.BeforeBeaconElevationHistogramView, Strings.BeforeBeaconElevationTitle);
            }
            else if (ReportConfiguration.IncludeAfterBeaconHistogram)
            {
                await HistogramData.AddSingleAsync(gc.AfterBeaconEastingHistogramView, Strings.AfterBeaconEastingTitle);
                await HistogramData.AddSingleAsync(gc.AfterBeaconNorthingHistogramView, Strings.AfterBeaconNorthingTitle);
                await HistogramData.AddSingleAsync(gc.AfterBeaconElevationHistogramView, Strings.AfterBeaconElevationTitle);
            }
        }

        public async Task AddBeaconTimeSeriesAsync(UsblCalibration cal)
        {
            var gc = cal.Graphics;
            if (gc is null)
            {
                throw new ArgumentNullException();
            }
            // Before and after are checked separately, so both flags give six entries: the three
            // before views followed by the three after views.
            if (ReportConfiguration.IncludeBeforeBeaconTimeSeries)
            {
                await TimeSeriesData.AddSingleAsync(gc.BeforeBeaconEastingTimeSeriesView, Strings.BeforeBeaconEastingTitle);
                await TimeSeriesData.AddSingleAsync(gc.BeforeBeaconNorthingTimeSeriesView, Strings.BeforeBeaconNorthingTitle);
                await TimeSeriesData.AddSingleAsync(gc.BeforeBeaconElevationTimeSeriesView, Strings.BeforeBeaconElevationTitle);
            }
            if (ReportConfiguration.IncludeAfterBeaconTimeSeries)
            {
                await TimeSeriesData.AddSingleAsync(gc.AfterBeaconEastingTimeSeriesView, Strings.AfterBeaconEastingTitle);
                await TimeSeriesData.AddSingleAsync(gc.AfterBeaconNorthingTimeSeriesView, Strings.AfterBeaconNorthingTitle);
                await TimeSeriesData.AddSingleAsync(gc.AfterBeaconElevationTimeSeriesView, Strings.AfterBeaconElevationTitle);
            }
        }

        public async Task AddObsHistogramsAsync(UsblCalibration cal)
        {
            var gc = cal.Graphics;
            if (gc is null)
            {
                throw new ArgumentNullException();
            }
            // The UsblResidual flags select the observation X, Y and Z histograms, paired the same
            // way as the beacon histograms: both flags give three dual entries, one flag gives
            // three singles.
            if (ReportConfiguration.IncludeBeforeUsblResidualHistogram && ReportConfiguration.IncludeAfterUsblResidualHistogram)
            {
                await HistogramData.AddDualAsync(gc.BeforeObsXHistogramView, gc.AfterObsXHistogramView, Strings.ObsX);
                await HistogramData.AddDualAsync(gc.BeforeObsYHistogramView, gc.AfterObsYHistogramView, Strings.ObsY);
                await HistogramData.AddDualAsync(gc.BeforeObsZHistogramView, gc.AfterObsZHistogramView, Strings.ObsZ);
            }
            else if (ReportConfiguration.IncludeBeforeUsblResidualHistogram)
            {
                await HistogramData.AddSingleAsync(gc.BeforeObsXHistogramView, Strings.BeforeObsXTitle);
                await HistogramData.AddSingleAsync(gc.BeforeObsYHistogramView, Strings.BeforeObsYTitle);
                await HistogramData.AddSingleAsync(gc.BeforeObsZHistogramView, Strings.BeforeObsZTitle);
            }
            else if (ReportConfiguration.IncludeAfterUsblResidualHistogram)
            {
                await HistogramData.AddSingleAsync(gc.AfterObsXHistogramView, Strings.AfterObsXTitle);
                await HistogramData.AddSingleAsync(gc.AfterObsYHistogramView, Strings.AfterObsYTitle);
                await HistogramData.AddSingleAsync(gc.AfterObsZHistogramView, Strings.AfterObsZTitle);
            }
        }

        public async Task AddObsTimeSeriesAsync(UsblCalibration cal)
        {
            var gc = cal.Graphics;
            if (gc is null)
            {
                throw new ArgumentNullException();
            }
            // Same independent pattern as the beacon time series: up to six single entries, before
            // views first.
            if (ReportConfiguration.IncludeBeforeUsblResidualTimeSeries)
            {
                await TimeSeriesData.AddSingleAsync(gc.BeforeObsXTimeSeriesView, Strings.BeforeObsXTitle);
                await TimeSeriesData.AddSingleAsync(gc.BeforeObsYTimeSeriesView, Strings.BeforeObsYTitle);
                await TimeSeriesData.AddSingleAsync(gc.BeforeObsZTimeSeriesView, Strings.BeforeObsZTitle);
            }
            if (ReportConfiguration.IncludeAfterUsblResidualTimeSeries)
            {
                await TimeSeriesData.AddSingleAsync(gc.AfterObsXTimeSeriesView, Strings.AfterObsXTitle);
                await TimeSeriesData.AddSingleAsync(gc.AfterObsYTimeSeriesView, Strings.AfterObsYTitle);
                await TimeSeriesData.AddSingleAsync(gc.AfterObsZTimeSeriesView, Strings.AfterObsZTitle);
            }
        }

        /// <summary>
        /// Stores the path as given; no file is opened or checked here.
        /// </summary>
        public void SetClientLogo(string logoName)
        {
            ClientLogo = logoName;
        }

        public void SetFixData(UsblCalibration fix)
        {
            UsblCalName = fix.Name;
            UsblCalDescription = fix.Description;
            CollectionSummarySectionTitle = Strings.ReportCollectionTitle;
            // Dividing by a double keeps the fraction, for example 45 used of 50 gives 90.0 and
            // the text reads "Used 45 of 50 Observations (90.0%)". A count of zero yields NaN or
            // infinity rather than an exception.
            var obsPercentUsed = fix.UsedObservations / (double)fix.NumberOfObservations * 100.0;
            NumberPositionObservationsUsed = $"Used {fix.UsedObservations} of {fix.NumberOfObservations} Observations ({obsPercentUsed:F1}%)";
            // Datum and projection come from the global working coordinate system at the time the
            // report is built, not from the calibration itself.
            Datum = Geodesy.Instance.Working.CrsDescription.CrsName;
            Projection = Geodesy.Instance.Working.CrsName;
        }

        public void SetTimeData(UsblCalibration posFix)
        {
            // Get the time of the first and last calibration observations used for the final fix.
            if (!posFix.StationDataList.Any())
            {
                DataCollectionStartDateTime = "--";
                DataCollectionEndDateTime = "--";
            }
            // Only stations that have both a start and an end time count; a station with just one
            // of them is ignored for both bounds.
            var times = posFix.StationDataList.Where(s => s.StartTime.HasValue && s.EndTime.HasValue);
            if (times.Any()) 
            {
                // The range spans the earliest start to the latest end among those stations, for
                // example starts 10:00 and 10:20 with ends 10:15 and 10:40 give 10:00 to 10:40; no
                // qualifying station gives "--" for both.
                DataCollectionStartDateTime = times.Select(s => s.StartTime.Value).Min().ToDateTimeUserString();
                DataCollectionEndDateTime = times.Select(s => s.EndTime.Value).Max().ToDateTimeUserString();
            }
            else
            {
                DataCollectionStartDateTime = "--";
                DataCollectionEndDateTime = "--";
            }
            // Any display kind other than Utc or Local, such as Unspecified, shows "(Unknown)".
            DataCollectionDateTimeKind = DateTimePreferences.DateTimeKindDisplay == DateTimeKind.Utc ? "(UTC)" :
                DateTimePreferences.DateTimeKindDisplay == DateTimeKind.Local ? "(Local)" : "(Unknown)";
        }


        /// <summary>
        /// The setters can only append, so calling a Set method twice on one instance adds
        /// duplicate rows.
        /// </summary>
        public Collection<ReportBoxinResult> BoxinResults { get; private set; }
        public Collection<DataSourceInfo> DataSourceInfo { get; private set; }
        public Collection<ReportUsblCalResult> CalResults { get; private set; }

        public void SetBoxinResults(UsblCalibration cal)
        {
            // One calibration yields exactly one box-in row.
            BoxinResults.Add(new ReportBoxinResult(cal));
        }

        #region SetDataSourceInfo

        public void SetDataSourceInfo(UsblCalibration cal)
        {
            // One calibration yields exactly one data-source row.
            this.DataSourceInfo.Add(new DataSourceInfo(cal));
        }
        #endregion

        #region SetCalResults

        public void SetCalResults(UsblCalibration cal)
        {
            // One calibration yields exactly one results row.
            CalResults.Add(new ReportUsblCalResult(cal));
        }
        #endregion

        #region SetStationData

        public void SetStationData(UsblCalibration cal)
        {
            // One row per station in list order; an empty station list leaves the table empty.
            foreach (var sd in cal.StationDataList)
            {
                StationData.Add(new ReportStationData(sd));
            }
        }
        #endregion

        public void Dispose()
        {
            // Disposing the graphic collections clears the grids of their entries; the already
            // encoded PNG bytes stay in place.
            HistogramData.Dispose();
            TimeSeriesData.Dispose();
            ScatterData.Dispose();
            var emptyView = new DataEditingTimeSeriesView();
            emptyView.Foreground = Brushes.Gray;
        }
    }
    /// <summary>
    /// Holds one rendered chart image as PNG bytes plus its titles. Each Create method builds a new
    /// Grid around the given elements, lays it out at the requested size, renders it and replaces
    /// Data; on any exception the error is traced and Data keeps its previous value, null if
    /// nothing was rendered yet. These methods touch WPF elements and must run on the thread that
    /// owns them.
    /// </summary>
    public class ReportGraphicData : IDisposable
    {
        public byte[] Data { get; set; }
        public string Title { get; set; }
        public string SubTitle1 { get; set; }
        public string SubTitle2 { get; set; }
        /// <summary>
        /// Only the grid from the latest Create call is kept, so Dispose clears just that one.
        /// </summary>
        private Grid grid;

        public async Task CreateDataAsync(UIElement uie, double width, double height)
        {
            try
            {
                // Non-printable elements render with their own colours; printable charts are
                // recoloured in place, so the caller's view keeps the white and black colours
                // afterwards.
                if (uie is IPrintableChart printable)
                {
                    printable.ChartBackground = Brushes.White;
                    printable.Background = Brushes.White;
                    printable.Foreground = Brushes.Black;
                    printable.ChartForeground = Brushes.Black;
                }
                grid = new Grid() { Width = width, Height = height };
                // A WPF element can have only one parent panel; if it is still hosted elsewhere
                // this throws and the catch leaves Data unchanged.
                grid.Children.Add(uie);
                grid.Measure(new System.Windows.Size(grid.Width, grid.Height));
                grid.Arrange(new System.Windows.Rect(new System.Windows.Size(grid.Width, grid.Height)));
                // The empty action is queued at Background priority, below Render and Loaded, so
                // the await returns only after the dispatcher has processed pending layout,
                // loading and rendering work for the new grid.
                await grid.Dispatcher.InvokeAsync(() => { }, System.Windows.Threading.DispatcherPriority.Background);
                // At 96 DPI one device-independent unit is one pixel, so an 800 by 600 grid gives
                // an 800 by 600 image; fractional sizes are truncated by the int casts.
                RenderTargetBitmap bmp = new RenderTargetBitmap((int)grid.Width, (int)grid.Height, 96, 96, PixelFormats.Pbgra32);
                bmp.Render(grid);
                PngBitmapEncoder png = new PngBitmapEncoder();
                png.Frames.Add(BitmapFrame.Create(bmp));

                MemoryStream ms = new MemoryStream();
                png.Save(ms);
                Data = ms.ToArray();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message + e.Source);
            }
        }

        public async Task CreateSideBySideAsync(double width, double height, UIElement uie1, UIElement uie2 = null, string title1 = null, string title2 = null)
        {
            try
            {
                if (uie1 is IPrintableChart chart1)
                {
                    chart1.ChartBackground = Brushes.White;
                    chart1.Background = Brushes.White;
                    chart1.Foreground = Brushes.Black;
                    chart1.ChartForeground = Brushes.Black;
                }
                if (uie2 is IPrintableChart chart2)
                {
                    chart2.ChartBackground = Brushes.White;
                    chart2.Background = Brushes.White;
                    chart2.Foreground = Brushes.Black;
                    chart2.ChartForeground = Brushes.Black;
                }

                grid = new Grid() { Width = width, Height = height };
                // The first column holds uie1; a second equal-width column is added only when
                // there is a second element, so a single element fills the whole width.
                grid.ColumnDefinitions.Add(new ColumnDefinition());

                if (uie2 != null)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition());
                    uie2.SetValue(Grid.ColumnProperty, 1);
                    grid.Children.Add(uie2);
                }

                grid.Children.Add(uie1);

                // Labels appear only when both titles are non-null; with one missing neither is
                // shown and the charts keep the full height.
                if (title1 != null && title2 != null)
                {
                    // The charts stay in the default row 0, which becomes the star row, while the
                    // labels sit in the auto-height row 1 beneath them.
                    grid.RowDefinitions.Add(new RowDefinition());
                    grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                    Label l1 = new Label() { Content = title1 };
                    l1.SetValue(Grid.RowProperty, 1);
                    l1.HorizontalAlignment = HorizontalAlignment.Center;
                    l1.Foreground = Brushes.Black;

                    Label l2 = new Label() { Content = title2 };
                    l2.SetValue(Grid.RowProperty, 1);
                    l2.SetValue(Grid.ColumnProperty, 1);
                    l2.HorizontalAlignment = HorizontalAlignment.Center;
                    l2.Foreground = Brushes.Black;

                    grid.Children.Add(l1);
                    grid.Children.Add(l2);
                }
                grid.Measure(new System.Windows.Size(grid.Width, grid.Height));
                grid.Arrange(new System.Windows.Rect(new System.Windows.Size(grid.Width, grid.Height)));
                await grid.Dispatcher.InvokeAsync(() => { }, System.Windows.Threading.DispatcherPriority.Background);
                RenderTargetBitmap bmp = new RenderTargetBitmap((int)grid.Width, (int)grid.Height, 96, 96, PixelFormats.Pbgra32);
                bmp.Render(grid);
                PngBitmapEncoder png = new PngBitmapEncoder();
                png.Frames.Add(BitmapFrame.Create(bmp));

                MemoryStream ms = new MemoryStream();
                png.Save(ms);
                Data = ms.ToArray();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message + e.Source);
            }
        }

        public async Task CreateBottomTopAsync(double width, double height, UIElement uie1, UIElement uie2 = null, string title1 = null, string title2 = null)
        {
            try
            {
                if (uie1 is IPrintableChart chart1)
                {
                    chart1.ChartBackground = Brushes.White;
                    chart1.Background = Brushes.White;
                    chart1.Foreground = Brushes.Black;
                    chart1.ChartForeground = Brushes.Black;
                }
                if (uie2 is IPrintableChart chart2)
                {
                    chart2.ChartBackground = Brushes.White;
                    chart2.Background = Brushes.White;
                    chart2.Foreground = Brushes.Black;
                    chart2.ChartForeground = Brushes.Black;
                }

                grid = new Grid() { Width = width, Height = height };
                // The layout is title1 in auto row 0, uie1 in star row 1, then with a second
                // element title2 in auto row 2 and uie2 in star row 3; the two star rows split the
                // remaining height equally.
                grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition());
                uie1.SetValue(Grid.RowProperty, 1);
                grid.Children.Add(uie1);

                if (uie2 != null)
                {
                    grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                    grid.RowDefinitions.Add(new RowDefinition());
                    uie2.SetValue(Grid.RowProperty, 3);
                    grid.Children.Add(uie2);
                }

                // Each title is checked on its own and empty strings count as missing, unlike the
                // side-by-side layout, which needs both titles.
                if (!string.IsNullOrEmpty(title1))
                {
                    Label l1 = new Label() { Content = title1 };
                    l1.SetValue(Grid.RowProperty, 0);
                    l1.HorizontalAlignment = HorizontalAlignment.Center;
                    l1.Foreground = Brushes.Black;
                    grid.Children.Add(l1);
                }

                if (!string.IsNullOrEmpty(title2))
                {
                    Label l2 = new Label() { Content = title2 };
                    l2.SetValue(Grid.RowProperty, 2);
                    l2.HorizontalAlignment = HorizontalAlignment.Center;
                    l2.Foreground = Brushes.Black;
                    grid.Children.Add(l2);
                }
                grid.Measure(new Size(grid.Width, grid.Height));
                grid.Arrange(new Rect(new Size(grid.Width, grid.Height)));
                await grid.Dispatcher.InvokeAsync(() => { }, System.Windows.Threading.DispatcherPriority.Background);
                RenderTargetBitmap bmp = new RenderTargetBitmap((int)grid.Width, (int)grid.Height, 96, 96, PixelFormats.Pbgra32);
                bmp.Render(grid);
                PngBitmapEncoder png = new PngBitmapEncoder();
                png.Frames.Add(BitmapFrame.Create(bmp));

                MemoryStream ms = new MemoryStream();
                png.Save(ms);
                Data = ms.ToArray();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message + e.Source);
            }
        }

        /// <summary>
        /// Clearing the children detaches the chart elements from this grid so they can be hosted
        /// again; Data is kept.
        /// </summary>
        public void Dispose()
        {
            if (grid != null)
            {
                grid.Children.Clear();
            }
        }
    }
    /// <summary>
    /// A list of scatter-plot images that all go through the side-by-side layout of
    /// ReportGraphicData.
    /// </summary>
    public class ScatterCollection : Collection<ReportGraphicData>, IDisposable
    {
        public async Task AddDualAsync(MultiScatterPlotView scat1, MultiScatterPlotView scat2, string title)
        {
            ReportGraphicData data = new ReportGraphicData()
            {
                Title = title,
                SubTitle1 = Strings.Before,
                SubTitle2 = Strings.After
            };
            // The entry is appended after rendering finishes even when rendering failed, because
            // failures are caught inside and leave Data null.
            await data.CreateSideBySideAsync(UsblCalReportViewModel.GraphicWidth, UsblCalReportViewModel.GraphicHeight, scat1, scat2, Strings.Before, Strings.After);
            Add(data);
        }

        public async Task AddSingleAsync(MultiScatterPlotView scat1, string title)
        {
            ReportGraphicData data = new ReportGraphicData()
            {
                Title = title,
            };
            // A single plot uses ScatterHeight instead of GraphicHeight and passes no titles, so
            // there is one column and no label row.
            await data.CreateSideBySideAsync(UsblCalReportViewModel.GraphicWidth, UsblCalReportViewModel.ScatterHeight, scat1, null);
            Add(data);
        }

        public void Dispose()
        {
            // Entries are disposed but stay in the collection, so their Data remains readable.
            foreach (var d in this)
            {
                d.Dispose();
            }
        }
    }
}
