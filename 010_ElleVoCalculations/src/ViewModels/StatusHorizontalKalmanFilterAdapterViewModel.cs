/*
 * Shows the live state of a horizontal Kalman filter adapter: position and velocity estimates,
 * observations, sigmas and per-axis acceptance status, plus rolling chart histories. Each
 * UpdateData pass copies the adapter's values into notifying properties. When the adapter has a
 * BodyState, the pass also appends one point to each of eight collections on the UI dispatcher and
 * drops points older than MaxHistoricTimeSpan. The two error multipliers can be edited directly or
 * as integer hundredths, and each edit is written straight into the adapter. The view model
 * listens to the adapter's ConfigChanged event to refresh its name and history window, and
 * OnDispose detaches by clearing Calculation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ElleVo.Calculations.LocalizedResources;
using ElleVo.Calculations.Models;
using ElleVo.Common;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Commands;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;

namespace ElleVo.Calculations.ViewModels
{
    /// <summary>
    /// The constructor passes ViewUpdateInterval to RealTimeUIViewModelBase, and UpdateData is this
    /// class's override of the base's refresh hook.
    /// </summary>
    public class StatusHorizontalKalmanFilterAdapterViewModel : RealTimeUIViewModelBase
    {
        /// <summary>
        /// Passed unchanged to the base constructor as its update interval, in whatever unit
        /// RealTimeUIViewModelBase expects.
        /// </summary>
        private const int ViewUpdateInterval = 500;

        /// <summary>
        /// Exact multiplier that is mirrored into the adapter; kalmanPositionErrorMultiplierScaled
        /// holds the same value times 100 as an int, e.g. 1.25 and 125.
        /// </summary>
        private double kalmanPositionErrorMultiplier;
        private int kalmanPositionErrorMultiplierScaled;
        /// <summary>
        /// Same pairing for velocity; the scaled field is named
        /// kalmanGainVelocityErrorMultiplierScaled but backs the property
        /// KalmanVelocityErrorMultiplierScaled.
        /// </summary>
        private double kalmanVelocityErrorMultiplier;
        private int kalmanGainVelocityErrorMultiplierScaled;

        /// <summary>
        /// The adapter being shown; change it only through the Calculation property so the
        /// ConfigChanged subscription moves with it.
        /// </summary>
        private HorizontalKalmanFilterCalculationAdapter calculation;
        private string name;
        /// <summary>
        /// Age limit for chart points, derived as 50 times the adapter's UpdateInterval.
        /// </summary>
        private TimeSpan maxHistoricTimeSpan;

        /// <summary>
        /// This field and those below are snapshots copied from the adapter on each UpdateData
        /// pass; nothing writes them back to the adapter.
        /// </summary>
        private Length positionResidual;

        private Length sigmaLatitudeEstimate;
        private Length sigmaLongitudeEstimate;
        private Latitude latitudeEstimate;
        private Longitude longitudeEstimate;

        private Latitude latitudeObservation;
        private Longitude longitudeObservation;
        private Length sigmaLatitudeObservation;
        private Length sigmaLongitudeObservation;
        private TimeSpan ageOfPositionObservation;

        private Speed velocityEastEstimate;
        private Speed velocityNorthEstimate;
        private Speed sigmaVelocityEastEstimate;
        private Speed sigmaVelocityNorthEstimate;

        private Speed velocityEastObservation;
        private Speed velocityNorthObservation;
        private Speed sigmaVelocityEastObservation;
        private Speed sigmaVelocityNorthObservation;
        private TimeSpan ageOfVelocityObservation;

        /// <summary>
        /// A null value means the adapter reports no status, and the matching string property shows
        /// it as N/A.
        /// </summary>
        private bool? latitudeStatus;
        private bool? velocityYStatus;
        private bool? longitudeStatus;
        private bool? velocityXStatus;

        /// <summary>
        /// Chart models built in AddSources, each grouping two of the time-series collections.
        /// </summary>
        private MultiTimeSeriesDataViewModel multiPositionSigmaTimeSeriesViewModel;
        private MultiTimeSeriesDataViewModel multiPositionResidualTimeSeriesViewModel;
        private MultiTimeSeriesDataViewModel multiVelocitySigmaTimeSeriesViewModel;
        private MultiTimeSeriesDataViewModel multiVelocityTimeSeriesViewModel;

        /// <summary>
        /// Order matters here: the adapter is assigned first, the collections are created before
        /// AddSources wraps them, and Start runs only after everything UpdateData touches exists.
        /// </summary>
        public StatusHorizontalKalmanFilterAdapterViewModel(HorizontalKalmanFilterCalculationAdapter calculation) : base(ViewUpdateInterval)
        {
            // Going through the property rather than the field subscribes to ConfigChanged and
            // sets Name and MaxHistoricTimeSpan from the adapter.
            Calculation = calculation;

            // These must exist before AddSources, which stores references to them in the chart
            // series; a null collection here would give a series with no data.
            SigmaLatitudeTimeSeriesDataCollection = new AddRangeObservableCollection<TimeSeriesItem>();
            SigmaLongitudeTimeSeriesDataCollection = new AddRangeObservableCollection<TimeSeriesItem>();
            ResidualLatitudeTimeSeriesDataCollection = new AddRangeObservableCollection<TimeSeriesItem>();
            ResidualLongitudeTimeSeriesDataCollection = new AddRangeObservableCollection<TimeSeriesItem>();
            SigmaVelocityNorthTimeSeriesDataCollection = new AddRangeObservableCollection<TimeSeriesItem>();
            SigmaVelocityEastTimeSeriesDataCollection = new AddRangeObservableCollection<TimeSeriesItem>();
            VelocityNorthTimeSeriesDataCollection = new AddRangeObservableCollection<TimeSeriesItem>();
            VelocityEastTimeSeriesDataCollection = new AddRangeObservableCollection<TimeSeriesItem>();

            // The scaled value is the multiplier times 100, truncated toward zero, so 1.257
            // becomes 125. Only the backing field is set, so the calculation keeps its exact
            // value. The next line then sets the field to the exact value.
            kalmanPositionErrorMultiplierScaled = (int) (calculation.KalmanPositionErrorMultiplier * 100.0);
            kalmanPositionErrorMultiplier = calculation.KalmanPositionErrorMultiplier;

            // Same pairing as for position. Only the scaled backing field is set, and the
            // field is then set to the exact one.
            kalmanGainVelocityErrorMultiplierScaled = (int) (calculation.KalmanVelocityErrorMultiplier * 100.0);
            kalmanVelocityErrorMultiplier = calculation.KalmanVelocityErrorMultiplier;

            // Builds the four chart models from the collections created above.
            AddSources();

            // Called last, once the properties, collections and charts are all in place.
            Start();
        }

        /// <summary>
        /// Setting a different value writes it into the adapter and raises change for this property
        /// only. The scaled int and the formatted string are not refreshed from here, so they
        /// follow only when the change comes in through KalmanPositionErrorMultiplierScaled.
        /// </summary>
        public double KalmanPositionErrorMultiplier
        {
            get => kalmanPositionErrorMultiplier;
            set
            {
                // Exact double comparison: assigning the same value leaves the adapter untouched
                // and raises no notification.
                if (kalmanPositionErrorMultiplier != value)
                {
                    kalmanPositionErrorMultiplier = value;
                    calculation.KalmanPositionErrorMultiplier = kalmanPositionErrorMultiplier;
                    RaisePropertyChanged(nameof(KalmanPositionErrorMultiplier));
                }
            }
        }

        /// <summary>
        /// Integer form of the multiplier in hundredths. Setting 125 stores 125 and then assigns
        /// 125 / 100.0 = 1.25 to KalmanPositionErrorMultiplier, which pushes 1.25 into the adapter.
        /// The string then reads 1.250 under a culture that uses a dot as the decimal separator.
        /// </summary>
        public int KalmanPositionErrorMultiplierScaled
        {
            get => kalmanPositionErrorMultiplierScaled;
            set
            {
                if (kalmanPositionErrorMultiplierScaled != value)
                {
                    kalmanPositionErrorMultiplierScaled = value;
                    // Floating division by 100.0 keeps the fraction; integer division by 100 would
                    // turn 125 into 1.
                    KalmanPositionErrorMultiplier = kalmanPositionErrorMultiplierScaled / 100.0;
                    // The string property has no setter, so its change is raised here, after the
                    // double has been updated through the property above.
                    RaisePropertyChanged(nameof(KalmanPositionErrorMultiplierString));
                    RaisePropertyChanged(nameof(KalmanPositionErrorMultiplierScaled));
                }
            }
        }

        /// <summary>
        /// Formats with three decimals in the current culture, e.g. 0.5 becomes 0.500. It reads the
        /// exact field, so a value such as 1.257 shows as 1.257 even though its scaled form is 125.
        /// </summary>
        public string KalmanPositionErrorMultiplierString => kalmanPositionErrorMultiplier.ToString("0.000");

        /// <summary>
        /// Works the same way as the position multiplier: an actual change goes straight into the
        /// adapter and notifies only this property.
        /// </summary>
        public double KalmanVelocityErrorMultiplier
        {
            get => kalmanVelocityErrorMultiplier;
            set
            {
                if (kalmanVelocityErrorMultiplier != value)
                {
                    kalmanVelocityErrorMultiplier = value;
                    calculation.KalmanVelocityErrorMultiplier = kalmanVelocityErrorMultiplier;
                    RaisePropertyChanged(nameof(KalmanVelocityErrorMultiplier));
                }
            }
        }

        /// <summary>
        /// Uses the same hundredths scheme as position: setting 80 gives 0.8 in the adapter and
        /// 0.800 in the string.
        /// </summary>
        public int KalmanVelocityErrorMultiplierScaled
        {
            get => kalmanGainVelocityErrorMultiplierScaled;
            set
            {
                if (kalmanGainVelocityErrorMultiplierScaled != value)
                {
                    kalmanGainVelocityErrorMultiplierScaled = value;
                    KalmanVelocityErrorMultiplier = kalmanGainVelocityErrorMultiplierScaled / 100.0;
                    RaisePropertyChanged(nameof(KalmanVelocityErrorMultiplierString));
                    RaisePropertyChanged(nameof(KalmanVelocityErrorMultiplierScaled));
                }
            }
        }

        /// <summary>
        /// Three-decimal text of the exact velocity multiplier; its change is raised only by the
        /// scaled setter.
        /// </summary>
        public string KalmanVelocityErrorMultiplierString => kalmanVelocityErrorMultiplier.ToString("0.000");

        /// <summary>
        /// Swapping the adapter moves the ConfigChanged subscription. The old adapter is
        /// unsubscribed first so it no longer calls back into this view model, then the new one is
        /// read and subscribed.
        /// </summary>
        public HorizontalKalmanFilterCalculationAdapter Calculation
        {
            get => calculation;
            set
            {
                if (value != calculation)
                {
                    // The field is null on the first assignment from the constructor, so there is
                    // nothing to unsubscribe then.
                    if (calculation != null)
                    {
                        calculation.ConfigChanged -= OnCalculationConfigChanged;
                    }

                    calculation = value;

                    // When the value is null, Name and MaxHistoricTimeSpan keep their last values
                    // and only the subscription is dropped.
                    if (calculation != null)
                    {
                        Name = calculation.Name;
                        // The history window is 50 update intervals; an UpdateInterval of 0.2 s
                        // gives 10 s of chart history. OnCalculationConfigChanged repeats the same
                        // rule, so both places must change together.
                        MaxHistoricTimeSpan = TimeSpan.FromSeconds(calculation.UpdateInterval.TotalSeconds * 50);

                        calculation.ConfigChanged += OnCalculationConfigChanged;
                    }
                }
            }
        }

        public string Name
        {
            get => name;
            set
            {
                if (name != value)
                {
                    name = value;
                    RaisePropertyChanged(nameof(Name));
                }
            }
        }

        /// <summary>
        /// Raises change on every assignment, even with an equal value; UpdateData reads it on each
        /// pass when trimming every chart.
        /// </summary>
        public TimeSpan MaxHistoricTimeSpan
        {
            get => maxHistoricTimeSpan;
            set
            {
                maxHistoricTimeSpan = value;
                RaisePropertyChanged(nameof(MaxHistoricTimeSpan));
            }
        }

        /// <summary>
        /// These labels come from the localized resources, while the chart series names and status
        /// texts in this class are fixed English literals.
        /// </summary>
        public string Geo2DLabel => Strings.Geographic2D;
        public string VelocityHorizontalLabel => Strings.HorizontalVelocity;
        public string ElevationLabel => Strings.Elevation;
        public string HeadingLabel => Strings.Heading;
        public string PitchRollLabel => Strings.PitchRoll;

        /// <summary>
        /// The setters from here on raise change on every assignment without comparing values, so
        /// each UpdateData pass notifies all of them.
        /// </summary>
        public Length PositionResidual
        {
            get => positionResidual;
            set
            {
                positionResidual = value;
                RaisePropertyChanged(nameof(PositionResidual));
            }
        }

        public Length SigmaLatitudeEstimate
        {
            get => sigmaLatitudeEstimate;
            set
            {
                sigmaLatitudeEstimate = value;
                RaisePropertyChanged(nameof(SigmaLatitudeEstimate));
            }
        }

        public Length SigmaLongitudeEstimate
        {
            get => sigmaLongitudeEstimate;
            set
            {
                sigmaLongitudeEstimate = value;
                RaisePropertyChanged(nameof(SigmaLongitudeEstimate));
            }
        }

        public Latitude LatitudeEstimate
        {
            get => latitudeEstimate;
            set
            {
                latitudeEstimate = value;
                RaisePropertyChanged(nameof(LatitudeEstimate));
            }
        }

        public Longitude LongitudeEstimate
        {
            get => longitudeEstimate;
            set
            {
                longitudeEstimate = value;
                RaisePropertyChanged(nameof(LongitudeEstimate));
            }
        }

        public Latitude LatitudeObservation
        {
            get => latitudeObservation;
            set
            {
                latitudeObservation = value;
                RaisePropertyChanged(nameof(LatitudeObservation));
            }
        }

        public Longitude LongitudeObservation
        {
            get => longitudeObservation;
            set
            {
                longitudeObservation = value;
                RaisePropertyChanged(nameof(LongitudeObservation));
            }
        }

        public Length SigmaLatitudeObservation
        {
            get => sigmaLatitudeObservation;
            set
            {
                sigmaLatitudeObservation = value;
                RaisePropertyChanged(nameof(SigmaLatitudeObservation));
            }
        }

        public Length SigmaLongitudeObservation
        {
            get => sigmaLongitudeObservation;
            set
            {
                sigmaLongitudeObservation = value;
                RaisePropertyChanged(nameof(SigmaLongitudeObservation));
            }
        }

        public TimeSpan AgeOfPositionObservation
        {
            get => ageOfPositionObservation;
            set
            {
                ageOfPositionObservation = value;
                RaisePropertyChanged(nameof(AgeOfPositionObservation));
            }
        }

        public Speed VelocityEastEstimate
        {
            get => velocityEastEstimate;
            set
            {
                velocityEastEstimate = value;
                RaisePropertyChanged(nameof(VelocityEastEstimate));
            }
        }

        public Speed VelocityNorthEstimate
        {
            get => velocityNorthEstimate;
            set
            {
                velocityNorthEstimate = value;
                RaisePropertyChanged(nameof(VelocityNorthEstimate));
            }
        }

        public Speed SigmaVelocityEastEstimate
        {
            get => sigmaVelocityEastEstimate;
            set
            {
                sigmaVelocityEastEstimate = value;
                RaisePropertyChanged(nameof(SigmaVelocityEastEstimate));
            }
        }

        public Speed SigmaVelocityNorthEstimate
        {
            get => sigmaVelocityNorthEstimate;
            set
            {
                sigmaVelocityNorthEstimate = value;
                RaisePropertyChanged(nameof(SigmaVelocityNorthEstimate));
            }
        }

        public Speed VelocityEastObservation
        {
            get => velocityEastObservation;
            set
            {
                velocityEastObservation = value;
                RaisePropertyChanged(nameof(VelocityEastObservation));
            }
        }

        public Speed VelocityNorthObservation
        {
            get => velocityNorthObservation;
            set
            {
                velocityNorthObservation = value;
                RaisePropertyChanged(nameof(VelocityNorthObservation));
            }
        }

        public Speed SigmaVelocityEastObservation
        {
            get => sigmaVelocityEastObservation;
            set
            {
                sigmaVelocityEastObservation = value;
                RaisePropertyChanged(nameof(SigmaVelocityEastObservation));
            }
        }

        public Speed SigmaVelocityNorthObservation
        {
            get => sigmaVelocityNorthObservation;
            set
            {
                sigmaVelocityNorthObservation = value;
                RaisePropertyChanged(nameof(SigmaVelocityNorthObservation));
            }
        }

        public TimeSpan AgeOfVelocityObservation
        {
            get => ageOfVelocityObservation;
            set
            {
                ageOfVelocityObservation = value;
                RaisePropertyChanged(nameof(AgeOfVelocityObservation));
            }
        }

        /// <summary>
        /// Raises change for both the nullable value and its text, because the text property has no
        /// setter of its own.
        /// </summary>
        public bool? LatitudeStatus
        {
            get => latitudeStatus;
            set
            {
                latitudeStatus = value;
                RaisePropertyChanged(nameof(LatitudeStatus));
                RaisePropertyChanged(nameof(LatitudeStatusString));
            }
        }

        /// <summary>
        /// Maps the tri-state value to text: null gives N/A, true gives Accepted and false gives
        /// Rejected. The three other status strings use the same mapping.
        /// </summary>
        public string LatitudeStatusString
        {
            get
            {
                if (!LatitudeStatus.HasValue)
                {
                    return "N/A";
                }
                return LatitudeStatus.Value ? "Accepted" : "Rejected";
            }
        }

        /// <summary>
        /// Velocity status along Y, kept separately from the X status below and mapped to text the
        /// same way.
        /// </summary>
        public bool? VelocityYStatus
        {
            get => velocityYStatus;
            set
            {
                velocityYStatus = value;
                RaisePropertyChanged(nameof(VelocityYStatus));
                RaisePropertyChanged(nameof(VelocityYStatusString));
            }
        }

        public string VelocityYStatusString
        {
            get
            {
                if (!VelocityYStatus.HasValue)
                {
                    return "N/A";
                }
                return VelocityYStatus.Value ? "Accepted" : "Rejected";
            }
        }

        /// <summary>
        /// Raises change for both the longitude value and its text, like the latitude status.
        /// </summary>
        public bool? LongitudeStatus
        {
            get => longitudeStatus;
            set
            {
                longitudeStatus = value;
                RaisePropertyChanged(nameof(LongitudeStatus));
                RaisePropertyChanged(nameof(LongitudeStatusString));
            }
        }

        public string LongitudeStatusString
        {
            get
            {
                if (!LongitudeStatus.HasValue)
                {
                    return "N/A";
                }
                return LongitudeStatus.Value ? "Accepted" : "Rejected";
            }
        }

        /// <summary>
        /// Raises change for both the X velocity value and its text, like the other statuses.
        /// </summary>
        public bool? VelocityXStatus
        {
            get => velocityXStatus;
            set
            {
                velocityXStatus = value;
                RaisePropertyChanged(nameof(VelocityXStatus));
                RaisePropertyChanged(nameof(VelocityXStatusString));
            }
        }

        public string VelocityXStatusString
        {
            get
            {
                if (!VelocityXStatus.HasValue)
                {
                    return "N/A";
                }
                return VelocityXStatus.Value ? "Accepted" : "Rejected";
            }
        }

        /// <summary>
        /// AddSources wraps each collection into a chart series once. UpdateData appends to
        /// whatever object the property holds when it runs, so replacing a collection after
        /// AddSources would fill one that the chart no longer shows.
        /// </summary>
        public AddRangeObservableCollection<TimeSeriesItem> SigmaLatitudeTimeSeriesDataCollection { get; set; }
        public AddRangeObservableCollection<TimeSeriesItem> SigmaLongitudeTimeSeriesDataCollection { get; set; }
        public AddRangeObservableCollection<TimeSeriesItem> ResidualLatitudeTimeSeriesDataCollection { get; set; }
        public AddRangeObservableCollection<TimeSeriesItem> ResidualLongitudeTimeSeriesDataCollection { get; set; }
        public AddRangeObservableCollection<TimeSeriesItem> SigmaVelocityNorthTimeSeriesDataCollection { get; set; }
        public AddRangeObservableCollection<TimeSeriesItem> SigmaVelocityEastTimeSeriesDataCollection { get; set; }
        public AddRangeObservableCollection<TimeSeriesItem> VelocityNorthTimeSeriesDataCollection { get; set; }
        public AddRangeObservableCollection<TimeSeriesItem> VelocityEastTimeSeriesDataCollection { get; set; }

        /// <summary>
        /// Groups the sigma latitude and sigma longitude series; the setter raises change so a view
        /// bound before AddSources picks up the new chart.
        /// </summary>
        public MultiTimeSeriesDataViewModel MultiPositionSigmaTimeSeriesViewModel
        {
            get => multiPositionSigmaTimeSeriesViewModel;
            set
            {
                multiPositionSigmaTimeSeriesViewModel = value;
                RaisePropertyChanged(nameof(MultiPositionSigmaTimeSeriesViewModel));
            }
        }

        public MultiTimeSeriesDataViewModel MultiPositionResidualTimeSeriesViewModel
        {
            get => multiPositionResidualTimeSeriesViewModel;
            set
            {
                multiPositionResidualTimeSeriesViewModel = value;
                RaisePropertyChanged(nameof(MultiPositionResidualTimeSeriesViewModel));
            }
        }

        public MultiTimeSeriesDataViewModel MultiVelocitySigmaTimeSeriesViewModel
        {
            get => multiVelocitySigmaTimeSeriesViewModel;
            set
            {
                multiVelocitySigmaTimeSeriesViewModel = value;
                RaisePropertyChanged(nameof(MultiVelocitySigmaTimeSeriesViewModel));
            }
        }

        public MultiTimeSeriesDataViewModel MultiVelocityTimeSeriesViewModel
        {
            get => multiVelocityTimeSeriesViewModel;
            set
            {
                multiVelocityTimeSeriesViewModel = value;
                RaisePropertyChanged(nameof(MultiVelocityTimeSeriesViewModel));
            }
        }

        /// <summary>
        /// Runs when the adapter raises ConfigChanged, so a renamed adapter or a changed
        /// UpdateInterval updates the title and the history window. The null check covers a call
        /// that arrives after Calculation has been cleared.
        /// </summary>
        private void OnCalculationConfigChanged(object sender, EventArgs e)
        {
            if (calculation != null)
            {
                Name = calculation.Name;
                MaxHistoricTimeSpan = TimeSpan.FromSeconds(calculation.UpdateInterval.TotalSeconds * 50);
            }
        }

        /// <summary>
        /// Copies the scalar values first, then, if the adapter has a BodyState, appends one point
        /// per series on the UI thread. Any exception in the body is caught and dropped, so the
        /// pass just stops at that point. Properties already assigned keep their new values, and
        /// the next pass starts again from the top.
        /// </summary>
        protected override void UpdateData()
        {
            try
            {
                PositionResidual = calculation.PositionResidual;

                // A missing PositionEstimate yields Latitude.Invalid and Longitude.Invalid instead
                // of throwing.
                LatitudeEstimate = calculation.PositionEstimate?.Lat ?? Latitude.Invalid;
                LongitudeEstimate = calculation.PositionEstimate?.Lon ?? Longitude.Invalid;
                SigmaLatitudeEstimate = calculation.SigmaLatitudeEstimate;
                SigmaLongitudeEstimate = calculation.SigmaLongitudeEstimate;
                VelocityEastEstimate = calculation.VelocityEastEstimate;
                VelocityNorthEstimate = calculation.VelocityNorthEstimate;
                SigmaVelocityEastEstimate = calculation.SigmaVelocityEastEstimate;
                SigmaVelocityNorthEstimate = calculation.SigmaVelocityNorthEstimate;

                LatitudeObservation = calculation.LastAppliedPositionObservation.Lat;
                LongitudeObservation = calculation.LastAppliedPositionObservation.Lon;
                SigmaLatitudeObservation = calculation.SigmaLatitudeObservation;
                SigmaLongitudeObservation = calculation.SigmaLongitudeObservation;
                VelocityEastObservation = calculation.VelocityEastObservation;
                VelocityNorthObservation = calculation.VelocityNorthObservation;
                SigmaVelocityNorthObservation = calculation.SigmaVelocityNorthObservation;
                SigmaVelocityEastObservation = calculation.SigmaVelocityEastObservation;

                AgeOfPositionObservation = calculation.AgeOfLastAppliedPositionObservation;
                AgeOfVelocityObservation = calculation.AgeOfLatestVelocityObservation;

                // The four statuses are copied as nullable values, so an adapter reporting no
                // status shows N/A.
                LatitudeStatus = calculation.LatitudeStatus;
                VelocityYStatus = calculation.VelocityYStatus;
                LongitudeStatus = calculation.LongitudeStatus;
                VelocityXStatus = calculation.VelocityXStatus;

                // Read once into a local so that all eight points in this pass come from one state
                // object.
                var state = calculation.BodyState;
                if (state != null)
                {
                    // The collections are bound to charts, so they are changed on the WPF
                    // dispatcher thread. Invoke is synchronous, so UpdateData waits until every
                    // point has been added and trimmed.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Each point is timestamped with the state's SystemTime, converted by
                        // TimeController.UtcFromSystem; .Value requires SystemTime to be set.
                        SigmaLatitudeTimeSeriesDataCollection.Add(new TimeSeriesItem
                            {TimeStamp = TimeController.UtcFromSystem(state.SystemTime.Value), Value = state.SigmaLatitude.DistanceValue});
                        // Age is measured from the newest point, not the wall clock. With
                        // MaxHistoricTimeSpan at 10 s and a new point at t = 25 s, a point at t =
                        // 14 s is removed, while one at exactly t = 15 s stays because the test is
                        // strictly greater.
                        var toRemove = SigmaLatitudeTimeSeriesDataCollection.Where(s =>
                                TimeController.UtcFromSystem(state.SystemTime.Value) - s.TimeStamp >
                                MaxHistoricTimeSpan)
                            .ToList();
                        // Removes the stale items one at a time, dropping each from the list as
                        // well, until the list is empty.
                        while (toRemove.Any())
                        {
                            SigmaLatitudeTimeSeriesDataCollection.Remove(toRemove.First());
                            toRemove.Remove(toRemove.First());
                        }
                        
                        SigmaLongitudeTimeSeriesDataCollection.Add(new TimeSeriesItem
                            {TimeStamp = TimeController.UtcFromSystem(state.SystemTime.Value), Value = state.SigmaLongitude.DistanceValue});
                        toRemove = SigmaLongitudeTimeSeriesDataCollection.Where(s =>
                                TimeController.UtcFromSystem(state.SystemTime.Value) - s.TimeStamp >
                                MaxHistoricTimeSpan)
                            .ToList();
                        while (toRemove.Any())
                        {
                            SigmaLongitudeTimeSeriesDataCollection.Remove(toRemove.First());
                            toRemove.Remove(toRemove.First());
                        }

                        // Residual points are added only when valid, but the trim below still
                        // runs, so old residuals age out even while no new ones arrive.
                        if (state.ResidualLatitude.IsValid)
                        {
                            ResidualLatitudeTimeSeriesDataCollection.Add(new TimeSeriesItem
                            {
                                TimeStamp = TimeController.UtcFromSystem(state.SystemTime.Value),
                                Value = state.ResidualLatitude.DistanceValue
                            });
                        }

                        toRemove = ResidualLatitudeTimeSeriesDataCollection.Where(s =>
                                TimeController.UtcFromSystem(state.SystemTime.Value) - s.TimeStamp >
                                MaxHistoricTimeSpan)
                            .ToList();
                        while (toRemove.Any())
                        {
                            ResidualLatitudeTimeSeriesDataCollection.Remove(toRemove.First());
                            toRemove.Remove(toRemove.First());
                        }

                        if (state.ResidualLongitude.IsValid)
                        {
                            ResidualLongitudeTimeSeriesDataCollection.Add(new TimeSeriesItem
                            {
                                TimeStamp = TimeController.UtcFromSystem(state.SystemTime.Value),
                                Value = state.ResidualLongitude.DistanceValue
                            });
                        }

                        toRemove = ResidualLongitudeTimeSeriesDataCollection.Where(s =>
                                TimeController.UtcFromSystem(state.SystemTime.Value) - s.TimeStamp >
                                MaxHistoricTimeSpan)
                            .ToList();
                        while (toRemove.Any())
                        {
                            ResidualLongitudeTimeSeriesDataCollection.Remove(toRemove.First());
                            toRemove.Remove(toRemove.First());
                        }

                        // The velocity series plot DisplayValue, while the position series above
                        // plot DistanceValue.
                        SigmaVelocityNorthTimeSeriesDataCollection.Add(new TimeSeriesItem
                            {TimeStamp = TimeController.UtcFromSystem(state.SystemTime.Value), Value = state.SigmaVelocityNorth.DisplayValue});
                        toRemove = SigmaVelocityNorthTimeSeriesDataCollection.Where(s =>
                                TimeController.UtcFromSystem(state.SystemTime.Value) - s.TimeStamp >
                                MaxHistoricTimeSpan)
                            .ToList();
                        while (toRemove.Any())
                        {
                            SigmaVelocityNorthTimeSeriesDataCollection.Remove(toRemove.First());
                            toRemove.Remove(toRemove.First());
                        }
                        
                        SigmaVelocityEastTimeSeriesDataCollection.Add(new TimeSeriesItem
                            {TimeStamp = TimeController.UtcFromSystem(state.SystemTime.Value), Value = state.SigmaVelocityEast.DisplayValue});
                        toRemove = SigmaVelocityEastTimeSeriesDataCollection.Where(s =>
                                TimeController.UtcFromSystem(state.SystemTime.Value) - s.TimeStamp >
                                MaxHistoricTimeSpan)
                            .ToList();
                        while (toRemove.Any())
                        {
                            SigmaVelocityEastTimeSeriesDataCollection.Remove(toRemove.First());
                            toRemove.Remove(toRemove.First());
                        }
                        
                        VelocityNorthTimeSeriesDataCollection.Add(new TimeSeriesItem
                            {TimeStamp = TimeController.UtcFromSystem(state.SystemTime.Value), Value = state.VelocityNorth.DisplayValue});
                        toRemove = VelocityNorthTimeSeriesDataCollection.Where(s =>
                                TimeController.UtcFromSystem(state.SystemTime.Value) - s.TimeStamp >
                                MaxHistoricTimeSpan)
                            .ToList();
                        while (toRemove.Any())
                        {
                            VelocityNorthTimeSeriesDataCollection.Remove(toRemove.First());
                            toRemove.Remove(toRemove.First());
                        }
                        
                        VelocityEastTimeSeriesDataCollection.Add(new TimeSeriesItem
                            {TimeStamp = TimeController.UtcFromSystem(state.SystemTime.Value), Value = state.VelocityEast.DisplayValue});
                        toRemove = VelocityEastTimeSeriesDataCollection.Where(s =>
                                TimeController.UtcFromSystem(state.SystemTime.Value) - s.TimeStamp >
                                MaxHistoricTimeSpan)
                            .ToList();
                        while (toRemove.Any())
                        {
                            VelocityEastTimeSeriesDataCollection.Remove(toRemove.First());
                            toRemove.Remove(toRemove.First());
                        }
                    });
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds four two-line charts from the collections, pairing latitude with longitude and
        /// east with north; every chart gets the same true argument.
        /// </summary>
        protected void AddSources()
        {
            List<TimeSeriesData> containerSeries = new List<TimeSeriesData>();
            TimeSeriesData data = new TimeSeriesData
                {SeriesName = "Sigma Latitude", SeriesData = SigmaLatitudeTimeSeriesDataCollection};
            containerSeries.Add(data);
            // The sigma longitude collection is replaced here by a fresh empty one before it is
            // wrapped, so the series and all later UpdateData appends use this new instance.
            SigmaLongitudeTimeSeriesDataCollection = new AddRangeObservableCollection<TimeSeriesItem>();
            data = new TimeSeriesData {SeriesName = "Sigma Longitude", SeriesData = SigmaLongitudeTimeSeriesDataCollection};
            containerSeries.Add(data);
            MultiPositionSigmaTimeSeriesViewModel = new MultiTimeSeriesDataViewModel(containerSeries, true);

            containerSeries = new List<TimeSeriesData>();
            data = new TimeSeriesData {SeriesName = "Residual Latitude", SeriesData = ResidualLatitudeTimeSeriesDataCollection};
            containerSeries.Add(data);
            data = new TimeSeriesData {SeriesName = "Residual Longitude", SeriesData = ResidualLongitudeTimeSeriesDataCollection};
            containerSeries.Add(data);
            MultiPositionResidualTimeSeriesViewModel = new MultiTimeSeriesDataViewModel(containerSeries, true);

            containerSeries = new List<TimeSeriesData>();
            data = new TimeSeriesData {SeriesName = "Sigma Velocity E", SeriesData = SigmaVelocityEastTimeSeriesDataCollection};
            containerSeries.Add(data);
            data = new TimeSeriesData {SeriesName = "Sigma Velocity N", SeriesData = SigmaVelocityNorthTimeSeriesDataCollection};
            containerSeries.Add(data);
            MultiVelocitySigmaTimeSeriesViewModel = new MultiTimeSeriesDataViewModel(containerSeries, true);

            containerSeries = new List<TimeSeriesData>();
            data = new TimeSeriesData {SeriesName = "Velocity E", SeriesData = VelocityEastTimeSeriesDataCollection};
            containerSeries.Add(data);
            data = new TimeSeriesData {SeriesName = "Velocity N", SeriesData = VelocityNorthTimeSeriesDataCollection};
            containerSeries.Add(data);
            MultiVelocityTimeSeriesViewModel = new MultiTimeSeriesDataViewModel(containerSeries, true);
        }

        #region Commands

        /// <summary>
        /// Created on first access and then cached, so every binding gets the same command
        /// instance.
        /// </summary>
        private RelayCommand resetCommand;

        public ICommand ResetCommand =>
            resetCommand ?? (resetCommand = new RelayCommand(param => Reset(), param => CanReset()));

        /// <summary>
        /// Delegates straight to the adapter; CanReset always returns true, so the command is never
        /// disabled.
        /// </summary>
        private void Reset()
        {
            calculation.Reset();
        }

        public bool CanReset()
        {
            return true;
        }

        private RelayCommand configureCommand;

        public ICommand ConfigureCommand =>
            configureCommand ?? (configureCommand = new RelayCommand(param => Configure(), param => CanConfigure()));

        /// <summary>
        /// Opens the edit dialog on the same adapter instance with Ok and Cancel buttons. The
        /// dictionary sets the window options: hidden from the taskbar, resizable and sized to its
        /// content.
        /// </summary>
        private void Configure()
        {
            DialogHelper.ShowDialog(new EditKalmanFilterCalculationAdapterViewModel(calculation, DialogButtons.Ok | DialogButtons.Cancel), null, new Dictionary<string, object>
            {
                { "ShowInTaskbar", false },
                { "ResizeMode", System.Windows.ResizeMode.CanResize },
                { "SizeToContent", System.Windows.SizeToContent.WidthAndHeight }
            });
        }

        /// <summary>
        /// The configure command is enabled only while Security.IsSupervisor is true.
        /// </summary>
        public bool CanConfigure()
        {
            return Security.IsSupervisor;
        }

        #endregion Commands

        /// <summary>
        /// Clearing Calculation through the property unsubscribes from ConfigChanged before the
        /// base disposal runs.
        /// </summary>
        protected override void OnDispose()
        {
            Calculation = null;

            base.OnDispose();
        }
    }
}
