/*
 * Estimates a heading from pairs of position sources whose offsets are configured, and publishes
 * the mean of those estimates as a HeadingObservation each second. The constructor wires a
 * BodyStateObservationProvider with a fixed simulated heading source and a pitch/roll provider
 * that has no source, and the position provider is built on top of it. Load creates the "Average
 * Heading" output data source and loads the providers, OnLoaded starts them and the timer, and
 * Unload and OnUnloaded reverse these steps. Position sources are added or removed at run time
 * through AddPositionSource and RemovePositionSource, each of which raises a matching event.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml.Linq;
using ElleVo.Calculations.ViewModels;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using System.Linq;


namespace ElleVo.Calculations.Models
{
    /// <summary>
    /// Calculation that determines a heading estimate provided the position observations from each source and the precise offsets of each source utilized.
    /// </summary>
    internal class HeadingFromPositionsCalculation : Calculation
    {
        internal static readonly string CalculationType = "HeadingFromPositions";
        internal static readonly string CalculationTypeDisplayName = "Heading From Positions";

        private const string HeadingFromPositionsDataSourceId = "Heading From Positions";

        /// <summary>
        /// Holds the Geographic2DSource items that TimerTick pairs up. It is serialized under the
        /// "Position" element.
        /// </summary>
        private readonly ObservationProvider<Geographic2DObservation> positionDataProvider;

        private Timer updateTimer;

        /// <summary>
        /// 0 means idle and 1 means a tick is running. TimerTick sets it with Interlocked so that
        /// overlapping callbacks are skipped.
        /// </summary>
        private int calculationInProgress;  //used with Interlocked

        /// <summary>
        /// Initializes a new instance of the <see cref="HeadingFromPositionsCalculation"/> class.
        /// </summary>
        /// <param name="id">The calculation identifier.</param>
        public HeadingFromPositionsCalculation(System.Guid id) : base(id)
        {
            this.Id = id;
            this.Name = "Heading Calculation";
            this.dataSource = DataSourceFactory.Create(this);
            this.viewModelFactory = new HeadingFromPositionsCalcViewModelFactory(this);

            this.BodyStateObservationProvider = new BodyStateObservationProvider();
            this.positionDataProvider = new ObservationProvider<Geographic2DObservation>(this.BodyStateObservationProvider);

            ObservationProvider<HeadingObservation> headingProvider = new ObservationProvider<HeadingObservation>(this.BodyStateObservationProvider);
            ObservationProvider<PitchRollObservation> pitchrollProvider = new ObservationProvider<PitchRollObservation>(this.BodyStateObservationProvider);

            //calculation does not need a spatially associated observation - just a heading.
            var headingSource = new HeadingSource(Guid.NewGuid(), new SimulatedObservationStrategy<HeadingObservation, FixedHeading>(new FixedHeading()));
            headingProvider.AddObservationSource(headingSource);
            // This heading provider is reached again through
            // positionDataProvider.BodyStateObservationProvider and is loaded, started, unloaded
            // and stopped alongside the position provider.
            this.BodyStateObservationProvider.HeadingDataProvider = headingProvider;
            this.BodyStateObservationProvider.PitchRollDataProvider = pitchrollProvider;

            // The calculation ticks once per second unless UpdateInterval is changed.
            this.updateInterval = TimeSpan.FromSeconds(1.0);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HeadingFromPositionsCalculation"/> class.
        /// </summary>
        /// <param name="element">The configuration.</param>
        public HeadingFromPositionsCalculation(XElement element) : this((System.Guid)element.Attribute("Id"))
        {
            // A missing Name element falls back to "HeadingFromPosition". The positions are read
            // from the same "Position" element that ToXElement writes.
            this.Name = (string)element.Element("Name") ?? "HeadingFromPosition";
            this.positionDataProvider.FromXElement(element.Element("Position"));
        }

        /// <inheritdoc />
        public override System.Xml.Linq.XElement ToXElement(System.Xml.Linq.XName name)
        {
            return new XElement(name,
                new XAttribute("Version", 1.0),
                new XAttribute("Type", CalculationType),
                new XAttribute("Id", this.Id),
                new XElement("Name", this.Name),
                this.PositionDataProvider.ToXElement("Position"));
        }

        /// <summary>
        /// Gets the datasource that provides positions to the calculation.
        /// </summary>
        public ObservationProvider<Geographic2DObservation> PositionDataProvider
        {
            get { return this.positionDataProvider; }
        }

        public BodyStateObservationProvider BodyStateObservationProvider { get; private set; }

        /// <summary>Occurs when a position source has been added.</summary>
        public event EventHandler<Geographic2DSource> PositionSourceAdded;

        /// <summary>Raises the event for a newly added source.</summary>
        public void NotifyPositionSourceAdded(Geographic2DSource item)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot lead to invoking null.
            var handler = this.PositionSourceAdded;
            if (handler != null)
            {
                handler(this, item);
            }
        }

        /// <summary>Occurs when a position source has been removed.</summary>
        public event EventHandler<Geographic2DSource> PositionSourceRemoved;

        /// <summary>Raises the event for a removed source.</summary>
        public void NotifyPositionSourceRemoved(Geographic2DSource item)
        {
            var handler = this.PositionSourceRemoved;
            if (handler != null)
            {
                handler(this, item);
            }
        }

        /// <summary>
        /// This field is null until Load runs, and the timer that publishes to it starts only in
        /// OnLoaded.
        /// </summary>
        private DataSource<HeadingObservation> averageHeadingDataSource;
        private TimeSpan updateInterval;

        /// <inheritdoc />
        public override void Load()
        {
            this.averageHeadingDataSource = DataSource<HeadingObservation>.Create(UniqueName.CreateForNamespace(this.Id, HeadingFromPositionsDataSourceId, "Average Heading", null), null);
            // The output data source opens the configuration view model with Ok and Cancel
            // buttons, and deactivating it does nothing.
            this.averageHeadingDataSource.CreateConfigurationContext = () => new ConfigureHeadingFromPositionsCalculationViewModel(this, Framework.DialogButtons.Ok | Framework.DialogButtons.Cancel);
            this.averageHeadingDataSource.DeactivateConfigurationContext = viewModel => { };
            // It is attached as a child of this calculation's data source, so the published
            // heading appears beneath it.
            this.dataSource.AddChild(this.averageHeadingDataSource);
            this.positionDataProvider.Load();
            this.positionDataProvider.BodyStateObservationProvider.HeadingDataProvider.Load();
        }

        /// <inheritdoc />
        public override void OnLoaded()
        {
            this.positionDataProvider.OnLoaded();
            this.positionDataProvider.BodyStateObservationProvider.HeadingDataProvider.OnLoaded();
            // The timer starts only after the providers are started and after Load has created the
            // output data source.
            StartTimer();
        }

        /// <inheritdoc />
        public override void Unload()
        {
            // The timer stops first so that no further ticks are scheduled while the providers
            // unload.
            StopTimer();
            this.positionDataProvider.Unload();
            this.positionDataProvider.BodyStateObservationProvider.HeadingDataProvider.Unload();
        }

        /// <inheritdoc />
        public override void OnUnloaded()
        {
            this.positionDataProvider.OnUnloaded();
            this.positionDataProvider.BodyStateObservationProvider.HeadingDataProvider.OnUnloaded();
        }

        /// <summary>
        /// Adds a position datasource.
        /// </summary>
        /// <param name="item">The source.</param>
        public void AddPositionSource(Geographic2DSource item)
        {
            try
            {
                // The source is loaded and started before the provider receives it. If any step
                // throws, the remaining steps, including the event, are skipped and the failure is
                // only traced.
                item.Load();
                item.OnLoaded();
                this.positionDataProvider.AddObservationSource(item);
                this.NotifyPositionSourceAdded(item);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("Failed to add position source: {0}", e.Message));
            }

        }

        /// <summary>
        /// Remove a position datasource.
        /// </summary>
        /// <param name="item">The source.</param>
        public void RemovePositionSource(Geographic2DSource item)
        {
            try
            {
                // The source is stopped before it is removed. A throw at any step skips the rest,
                // including the event, and is only traced.
                item.Unload();
                item.OnUnloaded();
                this.positionDataProvider.RemoveObservationSource(item);
                this.NotifyPositionSourceRemoved(item);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("Failed to add remove position source: {0}", e.Message));
            }

        }

        /// <summary>
        /// Gets or sets the interval at which the calculation is performed.
        /// </summary>
        public TimeSpan UpdateInterval
        {
            get { return this.updateInterval; }
            set
            {
                // Only a real change restarts the timer, and that restart starts it even if
                // OnLoaded has not yet run.
                if (this.updateInterval != value)
                {
                    this.StopTimer();
                    this.updateInterval = value;
                    this.StartTimer();
                }
            }
        }

        /// <summary>
        /// Start the update timer
        /// </summary>
        private void StartTimer()
        {
            this.StopTimer();
            // The first callback comes after one interval, and later callbacks repeat at the same
            // period.
            this.updateTimer = new Timer(this.TimerTick, null, this.UpdateInterval, this.UpdateInterval);
        }

        /// <summary>
        /// Stop the update timer
        /// </summary>
        private void StopTimer()
        {
            var t = this.updateTimer;
            if (t != null)
            {
                // Only the caller whose exchange clears the field disposes t, so concurrent stops
                // never dispose the same timer twice.
                if (Interlocked.CompareExchange(ref this.updateTimer, null, t) == t)
                {
                    t.Dispose();
                }
            }
        }


        /// <summary>
        /// Update the output.
        /// </summary>
        /// <param name="state"></param>
        private void TimerTick(object state)
        {
            // Only perform if the execution is not already in progress.
            if (Interlocked.CompareExchange(ref this.calculationInProgress, 1, 0) == 0)
            {
                try
                {
                    // Starting at TimeSpan.MinValue means the time of the first accepted pair
                    // always replaces it.
                    var latestTime = TimeSpan.MinValue;
                    var headingsList = new List<Angle>();
                    // Because j starts at i + 1, each unordered pair is visited once. With used
                    // sources A, B and C, the pairs AB, AC and BC give three estimates, so n used
                    // sources give n(n-1)/2.
                    for (int i = 0; i < this.positionDataProvider.SourceItems.Count; i++)
                    {
                        var first = this.positionDataProvider.SourceItems[i] as Geographic2DSource;
                        if (first.IsUsed)
                        {
                            for (int j = i + 1; j < this.positionDataProvider.SourceItems.Count; j++)
                            {
                                var second = this.positionDataProvider.SourceItems[j] as Geographic2DSource;
                                // A pair counts only when both sources are used and both have a
                                // configuration holding their offsets. Otherwise the pair is
                                // skipped.
                                if (second.IsUsed && first.Configuration != null && second.Configuration != null)
                                {
                                    var firstOffset = first.Configuration.Offset;
                                    var secondOffset = second.Configuration.Offset;

                                    // The offset difference is the baseline from the first source
                                    // to the second in the offset frame. Its horizontal angle is
                                    // the direction of that baseline relative to the body.
                                    var offset = secondOffset - firstOffset;
                                    var offsetHeading = offset.HorizontalAngle;

                                    var firstObservation = first.CurrentObservation;
                                    var secondObservation = second.CurrentObservation;
                                    // Both observations must exist and be younger than their own
                                    // source's MaxAge. One stale source drops every pair it
                                    // belongs to for this tick.
                                    if (firstObservation != null && firstObservation.Observed.Age < first.MaxAge && secondObservation != null &&
                                        secondObservation.Observed.Age < second.MaxAge)
                                    {
                                        var firstPosition = firstObservation.Observed;
                                        var secondPosition = secondObservation.Observed;
                                        // The geodesic bearing from the first position to the
                                        // second is the baseline's direction over ground, and
                                        // subtracting the baseline's body direction leaves the
                                        // heading. For example, a bearing of 100° and an offset
                                        // angle of 30° give an estimate of 70°.
                                        var newHeading = Geodesy.Instance.Working.Inverse(firstPosition.Geographic2D, secondPosition.Geographic2D).Bearing - offsetHeading;
                                        headingsList.Add(newHeading);
                                        // Each pair is timed by the later of its two observations.
                                        // latestTime ends as the newest of these across all
                                        // accepted pairs and stamps the published observation.
                                        var observationTime = firstPosition.SystemTime > secondPosition.SystemTime ? firstPosition.SystemTime : secondPosition.SystemTime;
                                        if (observationTime > latestTime)
                                        {
                                            latestTime = observationTime;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // If no pair qualified, no observation is published for this tick.
                    if (headingsList.Any())
                    {
                        Angle angleSD;
                        // Angle.GetMean returns the mean and, through angleSD, its spread. The
                        // mean is normalized to the positive range, and both values are converted
                        // to degrees for the HeadingObservation.
                        var mean = Angle.GetMean(headingsList, out angleSD);
                        this.averageHeadingDataSource.Publish(new HeadingObservation(latestTime, mean.NormalizePositive().ToDegrees(), angleSD.ToDegrees()));
                    }
                }
                catch(Exception)
                {
                }
                finally
                {
                    // The flag is reset in finally, so an exception, swallowed by the empty catch,
                    // ends only this tick without a publish and later ticks still run.
                    Interlocked.Exchange(ref this.calculationInProgress, 0);
                }
            }
        }
    }
}
