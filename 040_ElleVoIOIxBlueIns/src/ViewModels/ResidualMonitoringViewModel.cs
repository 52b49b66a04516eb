/*
 * Tracks the horizontal difference between the INS-reported position and its active external
 * position source (GPS or USBL) and charts it as latitude and longitude residual time series.
 * Update is called with each new real-time data set. It prunes old samples, refreshes the
 * sigma-based chart bands from the INS position sigma, and picks the source position and lever-arm
 * offset for the current source. It then calls UpdatePositionResiduals to compute and store the
 * residuals, and finally sets an out-of-bounds flag. The two residual collections are the data
 * behind MultiSeriesVM, so adding to or removing from them changes the chart.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Caliburn.Micro;

using ElleVo.Common;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.IO.IxBlueIns.DataSentences;
using ElleVo.IO.IxBlueIns.Models;
using ElleVo.IO.IxBlueIns.LocalizedResources;
using ElleVo.NavViewCore.Observations;

using Rotation3D = ElleVo.Common.Rotations.Rotation3D;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    using System.ComponentModel.Composition;

    /// <summary>
    /// The class is exported through MEF under its own type.
    /// </summary>
    [Export(typeof(ResidualMonitoringViewModel))]
    public class ResidualMonitoringViewModel : BindableObject
    {

        /// <summary>
        /// This is the age beyond which chart samples are pruned.
        /// </summary>
        private static readonly TimeSpan DefaultHistoryLength = TimeSpan.FromSeconds(30);
        /// <summary>
        /// Pruning runs at most once per this interval, so samples can live up to about
        /// HistoryLength plus this value (about 40 s by default) before removal.
        /// </summary>
        private static TimeSpan RemoveInterval = TimeSpan.FromSeconds(10);

        private readonly BindableCollection<TimeSeriesItem> positionLatResiduals;
        private readonly BindableCollection<TimeSeriesItem> positionLonResiduals;

        /// <summary>
        /// Only the latitude series is kept as a field; the longitude series object lives on only
        /// inside MultiSeriesVM.
        /// </summary>
        private readonly TimeSeriesData positionLatResidualData;

        private bool isEnabled;

        private string positionResidualXLabel;
        private string positionResidualYLabel;
        private Length positionYResidual;
        private Length positionXResidual;
        private bool residualsOutOfBounds;
        private Length insPositionSigmaX;
        private Length insPositionSigmaY;

        private bool insSigmaWarning;
        /// <summary>
        /// This is the time of the last pruning pass. It starts at construction, so the first prune
        /// happens at least RemoveInterval later.
        /// </summary>
        private DateTime lastRemoval;

        public ResidualMonitoringViewModel(UsblViewModel usblVM, GpsViewModel gpsVM)
        {
            this.lastRemoval = TimeController.UtcNow;

            this.HistoryLength = DefaultHistoryLength;
            this.IsEnabled = true;
            this.UsblVM = usblVM;
            this.GpsVM = gpsVM;

            this.positionLatResiduals = new BindableCollection<TimeSeriesItem>();
            this.positionLatResidualData = new TimeSeriesData
            {
                SeriesData = this.positionLatResiduals,
                SeriesName = "Latitude"
            };

            this.positionLonResiduals = new BindableCollection<TimeSeriesItem>();
            var positionLonResidualData = new TimeSeriesData
            {
                SeriesData = this.positionLonResiduals,
                SeriesName = "Longitude"
            };

            var data = new List<TimeSeriesData> {this.positionLatResidualData, positionLonResidualData};
            // The average line is fixed at zero because a residual of zero means the INS and the
            // source agree.
            this.MultiSeriesVM = new MultiTimeSeriesDataViewModel(data, true)
            {
                Average = 0,
                ShowAverage = true,
                ShowNinetyFive = true,
                ShowStdDev = true
            };
        }

        /// <summary>
        /// When false, Update returns at once and neither the chart nor the residual properties
        /// change.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }

            set
            {
                this.isEnabled = value;
                this.NotifyOfPropertyChange("IsEnabled");
            }
        }

        public UsblViewModel UsblVM { get; set; }

        public GpsViewModel GpsVM { get; set; }

        /// <summary>
        /// This can be changed at runtime; RemoveOldData reads it on each pass.
        /// </summary>
        public TimeSpan HistoryLength { get; set; }

        public MultiTimeSeriesDataViewModel MultiSeriesVM { get; private set; }

        public string PositionResidualXLabel
        {
            get
            {
                return this.positionResidualXLabel;
            }

            set
            {
                // The label setters only notify when the text changes, because Update reassigns
                // the labels on every sample.
                if (this.positionResidualXLabel == value)
                {
                    return;
                }

                this.positionResidualXLabel = value;
                this.NotifyOfPropertyChange("PositionResidualXLabel");
            }
        }

        public string PositionResidualYLabel
        {
            get
            {
                return this.positionResidualYLabel;
            }

            set
            {
                if (this.positionResidualYLabel == value)
                {
                    return;
                }

                this.positionResidualYLabel = value;
                this.NotifyOfPropertyChange("PositionResidualYLabel");
            }
        }

        public Length PositionYResidual
        {
            get
            {
                return this.positionYResidual;
            }

            set
            {
                this.positionYResidual = value;
                this.NotifyOfPropertyChange("PositionYResidual");
            }
        }

        public Length PositionXResidual
        {
            get
            {
                return this.positionXResidual;
            }

            set
            {
                this.positionXResidual = value;
                this.NotifyOfPropertyChange("PositionXResidual");
            }
        }

        public bool ResidualsOutOfBounds
        {
            get
            {
                return this.residualsOutOfBounds;
            }

            set
            {
                this.residualsOutOfBounds = value;
                this.NotifyOfPropertyChange("ResidualsOutOfBounds");
            }
        }

        public Length InsPositionSigmaX
        {
            get
            {
                return this.insPositionSigmaX;
            }

            set
            {
                this.insPositionSigmaX = value;
                this.NotifyOfPropertyChange("InsPositionSigmaX");
            }
        }

        public Length InsPositionSigmaY
        {
            get
            {
                return this.insPositionSigmaY;
            }

            set
            {
                this.insPositionSigmaY = value;
                this.NotifyOfPropertyChange("InsPositionSigmaY");
            }
        }

        public bool InsSigmaWarning
        {
            get
            {
                return this.insSigmaWarning;
            }

            set
            {
                this.insSigmaWarning = value;
                this.NotifyOfPropertyChange("InsSigmaWarning");
            }
        }

        /// <summary>
        /// Pruning happens before the state check, so old samples are still removed while the INS
        /// state is null.
        /// </summary>
        public void Update(RealTimeData data, IxBlueIns ins)
        {
            if (!this.IsEnabled)
            {
                return;
            }

            // The sentence's UTC time is used when present, so sample timestamps follow the device
            // clock; otherwise the application clock is used.
            DateTime currentTime = data.IxSeaTimeDataSentence?.UtcTime ?? TimeController.UtcNow;

            this.RemoveOldData(currentTime);

            InsState state = ins.State;

            if (null == state)
            {
                return;
            }

            IxSeaPositionDataSentence position = data.IxSeaPositionDataSentence;
            IxSeaSigmaPositionDataSentence sigma = data.IxSeaSigmaPositionDataSentence;

            // This 5 m fallback is only used if there is no sigma or position sentence, and in
            // that case it never reaches the chart or the bounds flag.
            Length overallError = Length.FromMetres(5);

            // Update Position Sigma 
            if (null != sigma && null != position)
            {
                // The larger of the two horizontal sigmas is used as one symmetric band for both
                // series.
                overallError = sigma.SigmaLatitude > sigma.SigmaLongitude ? sigma.SigmaLatitude : sigma.SigmaLongitude;
                this.InsPositionSigmaX = sigma.SigmaLongitude;
                this.InsPositionSigmaY = sigma.SigmaLatitude;
                // The warning is raised if either axis sigma, taken as an absolute value, exceeds
                // the instrument's configured warning level.
                this.InsSigmaWarning = this.InsPositionSigmaX.Absolute() > ins.PositionWarningLevel ||
                                       this.InsPositionSigmaY.Absolute() > ins.PositionWarningLevel;

                // Worked example for a 2 m sigma: the bands are ±2, the 95% band is ±2×K_1D_95,
                // and the Y axis is ±8.
                this.MultiSeriesVM.StdDev = overallError.Projected2DValue;
                this.MultiSeriesVM.StdDevHigh = overallError.Projected2DValue;
                this.MultiSeriesVM.StdDevLow = -this.MultiSeriesVM.StdDevHigh;

                this.MultiSeriesVM.NinetyFiveHigh = this.MultiSeriesVM.StdDevHigh * ConfidenceLevels.K_1D_95;
                this.MultiSeriesVM.NinetyFiveLow = -this.MultiSeriesVM.NinetyFiveHigh;

                this.MultiSeriesVM.MaxY = this.MultiSeriesVM.StdDevHigh * 4;
                this.MultiSeriesVM.MinY = -this.MultiSeriesVM.StdDevHigh * 4;
                this.MultiSeriesVM.AvgToolTip = string.Format(
                    "Ins Main Lever Arm Loc: {0} {1}",
                    position.Latitude,
                    position.Longitude);
                this.MultiSeriesVM.StdToolTip =
                    string.Format("INS Position Std Dev: {0}", overallError.ToProjected2DString());
                this.MultiSeriesVM.Std95ToolTip = string.Format(
                    "INS Position 95% confidence: {0}",
                    overallError.Multiply(ConfidenceLevels.K_1D_95).ToProjected2DString());
            }

            // Update Position Difference
            Geographic2D positionSourcePosition = Geographic2D.Invalid;
            Engineering3D positionSourceOffset = Engineering3D.Invalid;

            // The source is read from the INS state, and the matching sentence must be present.
            // Otherwise the position stays Invalid and no residual is computed.
            if (state.GetPositionSource() == PositionSource.GPS)
            {
                IxSeaGps1DataSentence gpsData = data.IxSeaGps1DataSentence;

                if (null != gpsData)
                {
                    positionSourcePosition = gpsData.Geographic2DWorking;
                    // The GPS antenna offset from the state is converted from the INS axis
                    // convention into the common Engineering3D frame.
                    positionSourceOffset =
                        InsEngineering3D.FromInsEngineering3D(new InsEngineering3D(state.GpsOffset()));
                    
                    this.PositionResidualXLabel = Strings.GPSXResidual;
                    this.PositionResidualYLabel = Strings.GPSYResidual;
                }
            }
            else if (state.GetPositionSource() == PositionSource.USBL)
            {
                IxSeaUsblDataSentence usblData = data.IxSeaUsblDataSentence;

                if (null != usblData)
                {
                    positionSourcePosition = usblData.WorkingGeographic2D;
                    // The USBL position is treated as already being at the reference point, so it
                    // has no lever-arm offset.
                    positionSourceOffset = Engineering3D.Zero;
                    this.PositionResidualXLabel = Strings.USBLXResidual;
                    this.PositionResidualYLabel = Strings.USBLYResidual;
                }
            }

            IxSeaAttitudeDataSentence attitude = data.IxSeaAttitudeDataSentence;
            NmeaHdt heading = data.HdtDataSentence;

            // Any missing input skips the residual step for this sample, so the residual
            // properties and labels keep their previous values.
            if (null != position &&
                positionSourcePosition.IsValid &&
                positionSourceOffset.IsValid &&
                null != attitude &&
                null != heading)
            {
                Length dif = this.UpdatePositionResiduals(
                    position,
                    positionSourcePosition,
                    positionSourceOffset,
                    attitude,
                    heading,
                    currentTime,
                    ins);

                // The flag is only updated when a sigma sentence is present; otherwise it keeps
                // its last value. Example: with a 2 m sigma, residuals above 8 m set it.
                if (null != sigma)
                {
                    this.ResidualsOutOfBounds = dif > overallError.Multiply(4);
                }
            } 
        }

        /// <summary>
        /// Both series are filtered against the same cutoff, so they stay aligned in time.
        /// </summary>
        private void RemoveOldData(DateTime utcCurrentTime)
        {
            if (utcCurrentTime - this.lastRemoval > RemoveInterval)
            {
                var removalLat = this.positionLatResiduals.Where(
                        s => utcCurrentTime - s.TimeStamp > this.HistoryLength)
                    .ToList();

                this.positionLatResiduals.RemoveRange(removalLat);

                var removalLon = this.positionLonResiduals.Where(
                        s => utcCurrentTime - s.TimeStamp > this.HistoryLength)
                    .ToList();

                this.positionLonResiduals.RemoveRange(removalLon);

                this.lastRemoval = utcCurrentTime;

                if (this.positionLatResiduals.Any())
                {
                    // The chart's time axis is stretched to RemoveInterval past the newest
                    // latitude sample. This only happens on pruning passes.
                    this.MultiSeriesVM.MaxTime = this.positionLatResiduals.Last().TimeStamp + RemoveInterval;
                }
                
            }
        }

        /// <summary>
        /// Moves the source position through its lever arm to the reference point, and then through
        /// a default-constructed pivot offset. It then measures the WGS84 range and bearing from
        /// the INS-reported position, and splits that into X and Y residuals that are stored and
        /// charted. It returns the larger absolute component.
        /// </summary>
        private Length UpdatePositionResiduals(
            IxSeaPositionDataSentence position,
            Geographic2D positionSourcePosition,
            Engineering3D positionSourceOffset,
            IxSeaAttitudeDataSentence attitude,
            NmeaHdt heading,
            DateTime timeUtc,
            IxBlueIns ins)
        {
            var srcNav = position.Working;

            var hdg = heading.Heading;

            // The rotation is built from the HDT heading, the inverted pitch and the roll; both
            // translations below use it.
            var rot = new Rotation3D(hdg, attitude.Pitch.Inverse(), attitude.Roll);

            var pivotOffsets = new Engineering3D();

            Geographic2D insPosition = positionSourcePosition.TranslateToReferencePosition(
                    positionSourceOffset,
                    rot)
                .TranslateToOffsetPosition(pivotOffsets, rot);
            
            var rng = Geodesy.Instance.WGS84.Inverse(srcNav, insPosition);

            Geodesy.Instance.Working.Inverse(srcNav, insPosition);

            // The sine of the bearing gives the X (east) component and the cosine gives the Y
            // (north) component. Example: 10 m at bearing 90° gives X = 10 m and Y ≈ 0.
            this.PositionXResidual = rng.Range.Multiply(Math.Sin(rng.Bearing.Radians));
            this.PositionYResidual = rng.Range.Multiply(Math.Cos(rng.Bearing.Radians));

            // Samples are only added when both components are valid, which keeps the two series
            // the same length.
            if (PositionXResidual.IsValid && PositionYResidual.IsValid)
            {
                    this.positionLatResiduals.Add(new TimeSeriesItem { TimeStamp = timeUtc, Value = this.PositionYResidual.Projected2DValue });
                    this.positionLonResiduals.Add(new TimeSeriesItem { TimeStamp = timeUtc, Value = this.PositionXResidual.Projected2DValue });
            }

            // Example: X = -3 m and Y = 2 m returns 3 m, which Update compares with four times the
            // sigma.
            return this.PositionXResidual.Absolute() > this.PositionYResidual.Absolute() ?
                this.PositionXResidual.Absolute() :
                this.PositionYResidual.Absolute();

        }
    }
}
