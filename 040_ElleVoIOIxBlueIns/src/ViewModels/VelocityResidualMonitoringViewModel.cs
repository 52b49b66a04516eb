namespace ElleVo.IO.IxBlueIns.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using Caliburn.Micro;
    using Common;
    using Common.Charts.ViewModels;
    using Common.Units;
    using Common.ViewModel;
    using DataSentences;
    using LocalizedResources;
    using Models;
    using NavViewCore.Observations;

    /// <summary>
    /// View Model that provides information on the residual between an IxBlue Ins's speed and the DVL's velocity measurements
    /// </summary>
    public class VelocityResidualMonitoringViewModel : BindableObject
    {
        /// <summary>
        /// Both residual collections are bound to the chart; points are only added on the UI thread
        /// through the dispatcher.
        /// </summary>
        private readonly BindableCollection<TimeSeriesItem> velocityTransResiduals;

        private readonly BindableCollection<TimeSeriesItem> velocityLongResiduals;

        private bool isEnabled;

        private string velocityResidualTransLabel;

        private string velocityResidualLongLabel;

        private Speed velocityLongResidual;

        private Speed velocityTransResidual;

        private bool residualsOutOfBounds;

        /// <summary>
        /// Points older than this relative to the latest time sentence are pruned, but only at each
        /// RemoveInterval, so up to about 40 s of history can be shown.
        /// </summary>
        private static readonly TimeSpan DefaultHistoryLength = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Pruning runs at most once per this interval, measured in sentence UTC time rather than
        /// wall-clock time.
        /// </summary>
        private static TimeSpan RemoveInterval = TimeSpan.FromSeconds(10);

        private Speed insVelocitySigmaX;

        private Speed insVelocitySigmaY;

        private bool insSigmaWarning;

        /// <summary>
        /// Starts at wall-clock UTC; if sentence time runs behind it, no pruning happens until
        /// sentence time passes it by RemoveInterval.
        /// </summary>
        private DateTime lastRemoval;

        /// <summary>
        /// Initializes a new instance of the <see cref="VelocityResidualMonitoringViewModel"/> class.
        /// </summary>
        /// <param name="dvlVM">The Dvl instance the velocity is coming from.</param>
        public VelocityResidualMonitoringViewModel(DvlViewModel dvlVM)
        {
            // History length must be set before any Update call, since RemoveOldData reads it.
            HistoryLength = DefaultHistoryLength;
            lastRemoval = DateTime.UtcNow;
            DvlVM = dvlVM;
            velocityTransResiduals = new BindableCollection<TimeSeriesItem>();
            var velocityTransVm = new TimeSeriesData { SeriesData = velocityTransResiduals, SeriesName = "X Velocity" };
            velocityLongResiduals = new BindableCollection<TimeSeriesItem>();
            var velocityLongVM = new TimeSeriesData { SeriesData = velocityLongResiduals, SeriesName = "Y Velocity" };

            var multiSeriesList = new List<TimeSeriesData>();

            multiSeriesList.Add(velocityTransVm);
            multiSeriesList.Add(velocityLongVM);
            // The chart is centred on zero because a residual of zero means the INS and Doppler
            // log agree.
            MultiSeriesVM = new MultiTimeSeriesDataViewModel(multiSeriesList, true) { Average = 0, ShowAverage = true, ShowNinetyFive = true, ShowStdDev = true };
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="VelocityResidualMonitoringViewModel"/> is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }

            set
            {
                isEnabled = value;
                NotifyOfPropertyChange("IsEnabled");
            }
        }

        /// <summary>
        /// Gets or sets the Dvl that this view gets its velocity information from.
        /// </summary>
        /// <value>
        /// The dvl vm.
        /// </value>
        public DvlViewModel DvlVM { get; set; }

        /// <summary>
        /// Gets or sets the length of the history.
        /// </summary>
        /// <value>
        /// The length of the history.
        /// </value>
        public TimeSpan HistoryLength { get; set; }

        /// <summary>
        /// Gets the multi series vm.
        /// </summary>
        /// <value>
        /// The multi series vm.
        /// </value>
        public MultiTimeSeriesDataViewModel MultiSeriesVM { get; private set; }
        
        /// <summary>
        /// Gets or sets the label value for the transverse velocity residual
        /// </summary>
        /// <value>
        /// A string staying if the velocity is from the bottom or water track, and that is is between the Dvl and INS
        /// </value>
        public string VelocityResidualTransLabel
        {
            get
            {
                return velocityResidualTransLabel;
            }

            set
            {
                if (velocityResidualTransLabel == value)
                {
                    return;
                }

                velocityResidualTransLabel = value;
                NotifyOfPropertyChange("VelocityResidualTransLabel");
            }
        }

        /// <summary>
        /// Gets or sets the label value for the longitudinal velocity residual
        /// </summary>
        /// <value>
        /// A string staying if the velocity is from the bottom or water track, and that is is between the Dvl and INS
        /// </value>
        public string VelocityResidualLongLabel
        {
            get
            {
                return velocityResidualLongLabel;
            }

            set
            {
                if (velocityResidualLongLabel == value)
                {
                    return;
                }

                velocityResidualLongLabel = value;
                NotifyOfPropertyChange("VelocityResidualLongLabel");
            }
        }

        /// <summary>
        /// Gets or sets the velocity long residual.
        /// </summary>
        /// <value>
        /// The velocity long residual.
        /// </value>
        public Speed VelocityLongResidual
        {
            get
            {
                return velocityLongResidual;
            }

            set
            {
                velocityLongResidual = value;
                NotifyOfPropertyChange("VelocityLongResidual");
            }
        }

        /// <summary>
        /// Gets or sets the velocity trans residual.
        /// </summary>
        /// <value>
        /// The velocity trans residual.
        /// </value>
        public Speed VelocityTransResidual
        {
            get
            {
                return velocityTransResidual;
            }

            set
            {
                velocityTransResidual = value;
                NotifyOfPropertyChange("VelocityTransResidual");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [residuals out of bounds].
        /// </summary>
        /// <value>
        /// <c>true</c> if [residuals out of bounds]; otherwise, <c>false</c>.
        /// </value>
        public bool ResidualsOutOfBounds
        {
            get
            {
                return residualsOutOfBounds;
            }

            set
            {
                residualsOutOfBounds = value;
                NotifyOfPropertyChange("ResidualsOutOfBounds");
            }
        }

        /// <summary>
        /// Set only when sigma, speed, heading and attitude are all present; otherwise the previous
        /// value is kept and still used for the warning.
        /// </summary>
        public Speed InsVelocitySigmaX
        {
            get
            {
                return insVelocitySigmaX;
            }

            set
            {
                insVelocitySigmaX = value;
                NotifyOfPropertyChange("InsVelocitySigmaX");
            }
        }

        public Speed InsVelocitySigmaY
        {
            get
            {
                return insVelocitySigmaY;
            }

            set
            {
                insVelocitySigmaY = value;
                NotifyOfPropertyChange("InsVelocitySigmaY");
            }
        }

        public bool InsSigmaWarning
        {
            get
            {
                return insSigmaWarning;
            }

            set
            {
                insSigmaWarning = value;
                NotifyOfPropertyChange("InsSigmaWarning");
            }
        }

        /// <summary>
        /// Updates the residuals with the current ins state and latest IxSea data sentence
        /// </summary>
        /// <param name="data">An IXSea data Sentence</param>
        /// <param name="ins">The INS</param>
        public void Update(RealTimeData data, IxBlueIns ins)
        {
            // A disabled monitor neither prunes nor adds points, so its history stays frozen until
            // it is enabled again.
            if (!isEnabled)
            {
                return;
            }

            // All sentences should have the same time stamp. 
            var timeSentence = data.IxSeaTimeDataSentence;
            if (timeSentence != null)
            {
                // Pruning depends only on the time sentence, so it still runs on ticks that are
                // later thrown away for missing data.
                RemoveOldData(timeSentence.UtcTime);
            }

            var state = ins.State;
            if (state == null)
            {
                return;
            }

            // Get the telegrams from the data set, will only use the data if they are available in the telegram
            var speed = data.IxSeaSpeedDataSentence;
            var sigmaSpeed = data.IxSeaSigmaSpeedDataSentence;
            var attitude = data.IxSeaAttitudeDataSentence;
            var heading = data.HdtDataSentence;

            // Will set the graph to the scale of the gyro if we do not have sigma - gps speed
            var uncert = Speed.FromMetersPerSecond(5);

            // For ins space we want the highest variance
            if (sigmaSpeed != null && speed != null)
            {
                // The larger of the east and north sigma sets one symmetric band for both series,
                // e.g. east 0.02 and north 0.05 give 0.05.
                uncert = sigmaSpeed.SigmaVelocityEast > sigmaSpeed.SigmaVelocityNorth
                    ? sigmaSpeed.SigmaVelocityEast
                    : sigmaSpeed.SigmaVelocityNorth;

                // IxBlue uses velocity, get it, and then update the residuals
                if (heading != null && attitude != null)
                {
                    InsVelocitySigmaX = sigmaSpeed.SigmaVelocityEast;
                    InsVelocitySigmaY = sigmaSpeed.SigmaVelocityNorth;
                }

                // The comparison uses the stored sigmas, which may be from an earlier tick if
                // heading or attitude is missing now.
                InsSigmaWarning = InsVelocitySigmaX > ins.VelocityWarningLevel
                                  || InsVelocitySigmaY > ins.VelocityWarningLevel;

                MultiSeriesVM.StdDev = uncert.DisplayValue;
                MultiSeriesVM.StdDevHigh = uncert.DisplayValue;
                MultiSeriesVM.StdDevLow = -MultiSeriesVM.StdDevHigh;

                // With a sigma of 0.05 the 95% band is 0.05 times K_1D_95 either side of zero.
                MultiSeriesVM.NinetyFiveHigh = MultiSeriesVM.StdDevHigh * ConfidenceLevels.K_1D_95;
                MultiSeriesVM.NinetyFiveLow = -MultiSeriesVM.NinetyFiveHigh;

                // The Y axis spans four sigmas either side, e.g. ±0.2 for a sigma of 0.05,
                // matching the out-of-bounds limit below.
                MultiSeriesVM.MaxY = MultiSeriesVM.StdDevHigh * 4;
                MultiSeriesVM.MinY = -MultiSeriesVM.StdDevHigh * 4;

                MultiSeriesVM.AvgToolTip = string.Format(
                    "Ins Main Lever Arm Speed: X: {0} Y: {1}",
                    speed.VelocityEast,
                    speed.VelocityNorth);
                MultiSeriesVM.StdToolTip = string.Format("INS Speed Std Dev: {0}", uncert.ToSpeedDisplayString());
                MultiSeriesVM.Std95ToolTip = string.Format(
                    "INS Speed 95% confidence: {0}",
                    uncert.Multiply(ConfidenceLevels.K_1D_95).ToSpeedDisplayString());
            }

            // Project the velocity into the local frame
            var xVelocity = Speed.Invalid;
            var yVelocity = Speed.Invalid;

            // The DVL offset is converted to the GPS frame only to test its validity before a
            // residual is used.
            var leverArmInGpsSpace = InsEngineering3D.FromInsEngineering3D(new InsEngineering3D(state.DvlOffset()));

            // The bottom-track branch dereferences the heading sentence, so it runs only when an
            // HDT sentence is present.
            if (state.GetDvlSource() == DvlSource.Bottom && data.IxSeaLogDataDataSentence != null && heading != null)
            {
                // Body-frame log velocity is first corrected by the log's heading misalignment,
                // then rotated by vessel heading into the east/north frame of the INS speed.
                var ixSeaVelocity =
                    new LinearVelocity3D(
                        data.IxSeaLogDataDataSentence.TransverseVelocity,
                        data.IxSeaLogDataDataSentence.LongitudinalVelocity,
                        data.IxSeaLogDataDataSentence.VerticalVelocity)
                    .Rotate3D(data.IxSeaLogDataDataSentence.HeadingMisalignment, Angle.Empty, Angle.Empty)
                    .Rotate3D(heading.Heading, Angle.Empty, Angle.Empty);
                xVelocity = ixSeaVelocity.X;
                yVelocity = ixSeaVelocity.Y;
                VelocityResidualTransLabel = Strings.BottomResidualTrans;
                VelocityResidualLongLabel = Strings.BottomResidualLong;
            }
            else if (state.GetDvlSource() == DvlSource.WaterColumn && data.IxSeaLogWaterDataDataSentence != null && heading != null)
            {
                // Water-track velocity is rotated by heading only, with no misalignment
                // correction; heading must not be null here.
                var latestSeaVelocity =
                    new LinearVelocity3D(
                            data.IxSeaLogWaterDataDataSentence.TransverseVelocity,
                            data.IxSeaLogWaterDataDataSentence.LongitudinalVelocity,
                            data.IxSeaLogWaterDataDataSentence.VerticalVelocity)
                                        .Rotate3D(heading.Heading, Angle.Empty, Angle.Empty);
                xVelocity = latestSeaVelocity.X;
                yVelocity = latestSeaVelocity.Y;
                VelocityResidualTransLabel = Strings.WaterResidualTrans;
                VelocityResidualLongLabel = Strings.WaterResidualLong;
            }

            // We don't have any speed data. Pushing a value to the residual now will throw the graph off due to the solver not being ready
            // So if we're here with bad values, throw away this tick.
            if (speed != null && xVelocity.IsValid && yVelocity.IsValid && leverArmInGpsSpace.IsValid
                && attitude != null && heading != null && timeSentence != null)
            {
                var velocityOffset = UpdateSpeedResiduals(speed, xVelocity, yVelocity, attitude, heading, timeSentence);

                // Check if out of bounds. Only test if there's sensible data with it
                if (sigmaSpeed != null)
                {
                    // Flagged when the larger absolute residual exceeds four sigmas; without a
                    // sigma sentence the flag keeps its previous value.
                    ResidualsOutOfBounds = velocityOffset > uncert.Multiply(4);
                }
            }
        }

        /// <summary>
        /// Removes the old data.
        /// </summary>
        /// <param name="utcCurrentTime">The utc current time.</param>
        private void RemoveOldData(DateTime utcCurrentTime)
        {
            // Items are pruned from both series at the same time so the two stay on the same time
            // window.
            if (utcCurrentTime - lastRemoval > RemoveInterval)
            {
                var toRemove =
                    velocityTransResiduals.Where(s => utcCurrentTime - s.TimeStamp > HistoryLength).ToList();
                velocityTransResiduals.RemoveRange(toRemove);

                toRemove =
                        velocityLongResiduals.Where(s => utcCurrentTime - s.TimeStamp > HistoryLength).ToList();
                velocityLongResiduals.RemoveRange(toRemove);

                lastRemoval = utcCurrentTime;

                if (velocityLongResiduals.Any())
                {
                    // The time axis is extended one interval beyond the newest point, so it leaves
                    // room until the next pruning.
                    MultiSeriesVM.MaxTime = velocityLongResiduals.Last().TimeStamp + RemoveInterval;
                }
            }
        }

        /// <summary>
        /// Updates the residual information for the speed
        /// </summary>
        /// <param name="speed">Speed telegram</param>
        /// <param name="xVelocity">Latest speed of the body frame x axis</param>
        /// <param name="yVelocity">Latest speed of the body frame y axis</param>
        /// <param name="attitude">Latest orientation of the body frame</param>
        /// <param name="heading">Latest angle of the instrument</param>
        /// <param name="time">Time stamp of the event</param>
        /// <returns>The greatest residual</returns>
        private Speed UpdateSpeedResiduals(
            IxSeaSpeedDataSentence speed, 
            Speed xVelocity, 
            Speed yVelocity, 
            IxSeaAttitudeDataSentence attitude, 
            NmeaHdt heading, 
            IxSeaTimeDataSentence time)
        {
            var insVelocityNorthEastAltitude = new LinearVelocity3D(
                speed.VelocityEast, 
                speed.VelocityNorth, 
                speed.VelocityUp);

            // Residual is INS velocity minus log velocity; X is east and Y is north, despite the
            // trans and long names.
            VelocityTransResidual = insVelocityNorthEastAltitude.X - xVelocity;
            VelocityLongResidual = insVelocityNorthEastAltitude.Y - yVelocity;

            // Use the event dispatcher to add these points on the UI thread
            Application.Current.Dispatcher.Invoke(() =>
            {
                velocityTransResiduals.Add(
                    new TimeSeriesItem { TimeStamp = time.UtcTime, Value = VelocityTransResidual.DisplayValue });
                velocityLongResiduals.Add(
                    new TimeSeriesItem { TimeStamp = time.UtcTime, Value = VelocityLongResidual.DisplayValue });
            });

            // Display values are compared to pick the larger axis, but the result is built from
            // metres per second so it can be compared with the sigma band.
            return Math.Abs(VelocityTransResidual.DisplayValue) > Math.Abs(VelocityLongResidual.DisplayValue)
                       ? Speed.FromMetersPerSecond(Math.Abs(VelocityTransResidual.MetresPerSecond))
                       : Speed.FromMetersPerSecond(Math.Abs(VelocityLongResidual.MetresPerSecond));
        }
    }
}
