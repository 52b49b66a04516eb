using Caliburn.Micro;
using ElleVo.Acoustics;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Rotations;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Geodetics.Extensions;
using ElleVo.IO.IxBlueIns.DataSentences;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    /// <summary>
    /// View Model for the residual history (log) elements
    /// </summary>
    public class DepthResidualMonitoringViewModel : BindableObject
    {
        /// <summary>
        /// The chart keeps samples from the last thirty seconds; older samples are trimmed by
        /// RemoveOldData.
        /// </summary>
        private static readonly TimeSpan DefaultHistoryLength = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Pruning runs at most once per interval, so up to this much extra history can sit beyond
        /// HistoryLength before it is dropped.
        /// </summary>
        private static TimeSpan RemoveInterval = TimeSpan.FromSeconds(10);
        private readonly BindableCollection<TimeSeriesItem> depthResiduals;

        private bool isEnabled;
        private string depthResidualLabel;
        private Length depthResidual;
        private bool residualsOutOfBounds;
        private Length insDepthSigma;
        private bool insSigmaWarning;
        private DateTime lastRemoval;

        /// <summary>
        /// The GPS and depth tab view models are only stored here; the update path reads its inputs
        /// from the real-time data and the INS state instead.
        /// </summary>
        public DepthResidualMonitoringViewModel(GpsViewModel gpsVM, 
            DepthViewModel depthVM)
        {
            HistoryLength = DefaultHistoryLength;

            DepthVM = depthVM;
            GpsVM = gpsVM;

            lastRemoval = DateTime.UtcNow;
            depthResiduals = new BindableCollection<TimeSeriesItem>();

            var timeSeriesData = new ElleVo.Common.TimeSeriesData
            {
                SeriesData = depthResiduals,
                SeriesName = "Depth"
            };


            // The average line is pinned at zero because a perfect residual is zero; the
            // standard-deviation and 95% bands are set on each update from the INS altitude sigma.
            MultiSeriesVM = new Common.Charts.
                ViewModels.
                MultiTimeSeriesDataViewModel(new List<ElleVo.Common.TimeSeriesData> { timeSeriesData }, true)
            {
                Average = 0,
                ShowAverage = true,
                ShowNinetyFive = true,
                ShowStdDev = true,
            };
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether monitoring of GPS residuals is currently enabled 
        /// </summary>
        public bool IsEnabled
        {
            get => isEnabled;

            set
            {
                isEnabled = value;
                NotifyOfPropertyChange(nameof(IsEnabled));
            }
        }
        /// <summary>
        /// Gets or sets the reference to the Depth TabViewModel  
        /// </summary>
        public DepthViewModel DepthVM { get; set; }
        /// <summary>
        /// Gets or sets the reference to the GPS tabviewmodel
        /// </summary>
        public GpsViewModel GpsVM { get; set; }
        /// <summary>
        /// Gets or sets the time frame shown in the history
        /// </summary>
        public TimeSpan HistoryLength { get; set; }
        
        /// <summary>
        /// Gets the <see cref="MultiTimeSeriesDataViewModel"/> which contains the depth residuals.
        /// </summary>
        public ElleVo.Common.
            Charts.
            ViewModels.
            MultiTimeSeriesDataViewModel MultiSeriesVM
        { get; private set; }

        /// <summary>
        /// The label displaying the source of the residual. 
        /// </summary>
        public string DepthResidualLabel
        {
            get => depthResidualLabel;
            set
            {
                if (depthResidualLabel == value)
                    return;

                depthResidualLabel = value;
                NotifyOfPropertyChange(nameof(DepthResidualLabel));
            }
        }

        /// <summary>
        /// The depth residual between in GPS and INS time-bracketed depths
        /// </summary>
        public Length DepthResidual
        {
            get => depthResidual;

            set
            {
                depthResidual = value;
                NotifyOfPropertyChange(nameof(DepthResidual));
            }
        }

        /// <summary>
        /// Whether or not the depth residuals are out of expected bounds.
        /// </summary>
        public bool ResidualsOutOfBounds
        {
            get => residualsOutOfBounds;

            set
            {
                residualsOutOfBounds = value;
                NotifyOfPropertyChange(nameof(ResidualsOutOfBounds));
            }
        }

        /// <summary>
        /// The one-sigma depth value
        /// </summary>
        public Length InsDepthSigma
        {
            get => insDepthSigma;

            set
            {
                insDepthSigma = value;
                NotifyOfPropertyChange(nameof(InsDepthSigma));
            }
        }

        /// <summary>
        /// Whether or not a warning should be displayed because the
        /// INS Depth sigma has exceeded the threshold.
        /// </summary>
        public bool InsSigmaWarning
        {
            get => insSigmaWarning;
            set
            {
                insSigmaWarning = value;
                NotifyOfPropertyChange(nameof(InsSigmaWarning));
            }
        }

        /// <summary>
        /// Updates the depth residuals viewmodel based on current values in the model.
        /// </summary>
        public void Update(Models.RealTimeData data, IxBlueIns ins)
        {
            // Pruning is driven by the timestamp of the time sentence, not the wall clock, so no
            // pruning happens while no time sentence arrives.
            var inssData = data.IxSeaTimeDataSentence;

            if (inssData != null)
                RemoveOldData(inssData.UtcTime);

            var model = ins.State;
            if (model == null)
            {
                return;
            }

            // calculations below are EXPENSIVE
            var posDs = data.IxSeaPositionDataSentence;
            var sigmaDs = data.IxSeaSigmaPositionDataSentence;

            // A five metre fallback is used only when the sigma or position sentence is missing;
            // in that case the chart bands keep their previous values.
            var sigma = Length.FromMetres(5);

            if (sigmaDs != null &&
                posDs != null)
            {
                sigma = sigmaDs.SigmaAltitude;
                InsDepthSigma = sigmaDs.SigmaAltitude;
                // The warning compares the magnitude of the reported one-sigma depth with the
                // device's configured warning level.
                InsSigmaWarning = InsDepthSigma.Absolute() > ins.DepthWarningLevel;

                MultiSeriesVM.StdDev = sigma.Projected2DValue;

                MultiSeriesVM.StdDevHigh = sigma.Projected2DValue;
                MultiSeriesVM.StdDevLow = -MultiSeriesVM.StdDevHigh;
                // The 95% band is the one-sigma value scaled by the one-dimensional 95% coverage
                // factor, for example 0.2 m sigma times the factor on each side of zero.
                MultiSeriesVM.NinetyFiveHigh = MultiSeriesVM.StdDevHigh * ConfidenceLevels.K_1D_95;
                MultiSeriesVM.NinetyFiveLow = -MultiSeriesVM.NinetyFiveHigh;

                // The visible Y range spans four sigma either side of zero, matching the
                // out-of-bounds limit applied below.
                MultiSeriesVM.MaxY = MultiSeriesVM.StdDevHigh * 4;
                MultiSeriesVM.MinY = -MultiSeriesVM.StdDevHigh * 4;

                MultiSeriesVM.AvgToolTip = string.Format("INS Main Lever Arm Depth: {0}", posDs.Altitude.ToDisplayElevationString());
                MultiSeriesVM.StdToolTip = string.Format("INS Depth Std Dev: {0}", sigma.ToProjected2DString());
                MultiSeriesVM.Std95ToolTip = string.Format("INS Depth 95% confidence: {0}", (sigma.Multiply(ConfidenceLevels.K_1D_95).
                                                                                                ToProjected2DString()));
            }
            // These stay invalid unless the INS reports GPS or depth-sensor altitude aiding with a
            // matching sentence present; in that case no residual is computed and the label keeps
            // its last value.
            Length algorithmAltitude = Length.Invalid;
            Engineering3D sourceOffset = Engineering3D.Invalid;
            // INS is using GPS 1 as source
            if (model.GetDepthSource() == AltitudeMode.GPS
                && data.IxSeaGps1DataSentence != null)
            {
                // Our comparison is the GPS Depth 
                algorithmAltitude = data.IxSeaGps1DataSentence.Height;
                // The offset is converted from the INS engineering frame into the common frame
                // before it is used in the lever-arm translation.
                sourceOffset =
                    InsEngineering3D.FromInsEngineering3D(new InsEngineering3D(model.GpsOffset()));
                DepthResidualLabel = LocalizedResources.Strings.GpsElevationResidual;
            }
            else if (model.GetDepthSource() == AltitudeMode.Depth
                && data.IxSeaDepthDataDataSentence != null)
            {
                // Our comparison is the Depth 
                algorithmAltitude = data.IxSeaDepthDataDataSentence.Depth;
                sourceOffset = InsEngineering3D.FromInsEngineering3D(new InsEngineering3D(model.DepthOffset()));
                DepthResidualLabel = LocalizedResources.Strings.DepthResidual;
            }


            // QC
            var attitudeDs = data.IxSeaAttitudeDataSentence;
            var hdtDs = data.HdtDataSentence;
            // Every input of the lever-arm computation must be present; a missing sentence skips
            // the residual for this cycle and leaves the previous value on display.
            if (algorithmAltitude.IsValid &&
                sourceOffset.IsValid &&
                attitudeDs != null &&
                posDs != null &&
                hdtDs != null &&
                inssData != null)
            {
                var algAltResidual = UpdateAltitudeResiduals(posDs, algorithmAltitude, sourceOffset, attitudeDs, hdtDs, inssData, ins);
                if (sigmaDs != null)
                {
                    // A residual counts as out of bounds above four sigma, for example 0.8 m when
                    // sigma is 0.2 m. Without a sigma sentence the flag is not updated.
                    ResidualsOutOfBounds = algAltResidual > sigma.Multiply(4);
                }
            }
        }

        /// <summary>
        /// Prunes samples older than HistoryLength, measured against the given UTC time, and moves
        /// the chart's time axis forward.
        /// </summary>
        private void RemoveOldData(DateTime utcCurrentTime)
        {
            // Removing all the points every time the collections are updated is very expensive
            // Remove old data every 10 seconds to save time.
            if (utcCurrentTime - lastRemoval > RemoveInterval)
            {
                // The list is materialised before removal so that depthResiduals is not changed
                // while it is still being enumerated.
                var oldData = depthResiduals.Where(s => utcCurrentTime - s.TimeStamp > HistoryLength).ToList();
                depthResiduals.RemoveRange(oldData);
                lastRemoval = utcCurrentTime;

                if (depthResiduals.Any())
                {
                    // The axis ends one removal interval past the newest sample, leaving room for
                    // points added before the next prune.
                    MultiSeriesVM.MaxTime = depthResiduals.Last().TimeStamp + RemoveInterval;
                }
            }
        }
        /// <summary>
        /// Computes the residuals for altitude based on the ins Alt:Gps Height
        /// </summary>
        private Length UpdateAltitudeResiduals(IxSeaPositionDataSentence position,
            Length altitudeSourceAltitude,
            Engineering3D positionSourceOffset,
            IxSeaAttitudeDataSentence attitude,
            NavViewCore.Observations.NmeaHdt heading,
            IxSeaTimeDataSentence time,
            IxBlueIns ins)
        {
            // Translates the reference altitude from its sensor lever arm through the vessel
            // reference point to the main lever arm, then subtracts the result from the INS
            // altitude.
            var lat = position.Latitude;
            var lon = position.Longitude;

            var altitude = position.Altitude;

            var zPos = new Geographic2D(lat, lon);

            var zPosWithDepth = new Common.Coordinates.Geographic3D(zPos, altitudeSourceAltitude);

            // Find the reference position
            var headingRotationMatrix = new Rotation3D(heading.Heading, attitude.Pitch.Inverse(), attitude.Roll);

            var posOffset = InsEngineering3D.FromInsEngineering3D(new InsEngineering3D(ins.State.MainOffset()));

            var refPos = zPosWithDepth.TranslateToReferencePosition(positionSourceOffset, headingRotationMatrix);
            var zPosTranslatedLevel = refPos.TranslateToOffsetPosition(posOffset, headingRotationMatrix);

            // Residual
            var residual = altitude - zPosTranslatedLevel.Elevation;

            DepthResidual = residual;
            // Each call adds one chart sample, stamped with the INS time sentence rather than the
            // local clock.
            depthResiduals.Add(new TimeSeriesItem
            {
                TimeStamp = time.UtcTime,
                Value = residual.ElevationValue

            });
            // The magnitude is returned so the caller can compare it with a positive sigma
            // threshold.
            return DepthResidual.Absolute();
        }
    }
}
