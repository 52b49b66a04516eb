/*
 * Combines position, elevation, heading, pitch/roll and optional horizontal velocity inputs into
 * one rigid-body state, which a timer rebuilds and publishes at a configurable rate. On each tick,
 * Update builds a BodyState stamped with the latest geographic time and lets each provider publish
 * any new observation into it. Vertical speed is always derived by differencing successive
 * elevations; horizontal speed is derived by differencing successive positions only when the
 * horizontal velocity provider is not valid. Both derived speeds pass through EMAFilterStrategy
 * filters. Configuration travels as XML: ToXElement writes it, FromXElement reads it at
 * construction, and ApplyConfig reconciles a running instance.
 */
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Filters;
using ElleVo.Common.Helpers;
using ElleVo.Geodetics;
using ElleVo.Common.Units;
using ElleVo.Calculations.ViewModels;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.Calculations.Models {
    /// <summary>
    /// Implements the body-state provider and both speed-filter interfaces, so outside code can
    /// read the inputs, change the filter periods and reset the filters that the derived velocities
    /// pass through.
    /// </summary>
    public class InterpolatedRigidBodyCalc : Calculation, IBodyStateObservationProvider,
            IHaveVerticalSpeedFilter, IHaveHorizontalSpeedFilter {
        private const string DefaultName = "Interpolated";

        /// <summary>
        /// UpdateRate is in Hz and is clamped to this range by SetUpdateRate, so the timer period
        /// runs from 50 ms at 20 Hz to 10 s at 0.1 Hz.
        /// </summary>
        private const double MinUpdateRate = 0.1;
        private const double MaxUpdateRate = 20;

        /// <summary>
        /// Its callback is Update, so every tick rebuilds and publishes the body state; its
        /// interval is set only in SetUpdateRate and in Unload.
        /// </summary>
        private readonly NonDriftingTimer updateTimer;

        /// <summary>
        /// Created in Load, so it is null until then; Update and the publishing helpers dereference
        /// it.
        /// </summary>
        private BodyStateDataSource bodyStateDataSource;
        private DataSource inputDataSource;

        private readonly ObservationProvider<Geographic2DObservation> geographic2DDataProvider;
        private readonly ObservationProvider<VelocityHorizontalObservation> velocityHorizontalDataProvider;
        private readonly ObservationProvider<ElevationObservation> elevationDataProvider;
        private readonly ObservationProvider<HeadingObservation> headingDataProvider;
        private readonly ObservationProvider<PitchRollObservation> pitchRollDataProvider;
        /// <summary>
        /// Loaded and given alarms, but it is never added under inputDataSource and never written
        /// by ToXElement; USBL inputs reach the tree through each UsblCalculation's own DataSource
        /// instead.
        /// </summary>
        private readonly ObservationProvider<UsblObservation> usblDataProvider;

        /// <summary>
        /// Each entry is serialized as a repeated "Usbl" element and matched by its Id when
        /// ApplyUsblConfig reconciles a new configuration.
        /// </summary>
        private readonly List<UsblCalculation> usblCalculations = new List<UsblCalculation>();

        private Geographic2DObservation prevGeographic2DObs; // for linear velocity calc
        private ElevationObservation prevElevationObs; // for vertical velocity calc

        /// <summary>
        /// X and Y share one period through HorizontalSpeedFilterPeriod, and Z has its own period
        /// through VerticalSpeedFilterPeriod.
        /// </summary>
        private IFilterStrategy xSpeedFilter;
        private IFilterStrategy ySpeedFilter;
        private IFilterStrategy zSpeedFilter;
        private UpdatedDataPublisher<VelocityHorizontalObservation> FilteredVelocityHorizontalPublisher;
        private UpdatedDataPublisher<VelocityVerticalObservation> FilteredVelocityVerticalPublisher;

        /// <summary>
        /// Newest geographic SystemTime seen so far; it starts at TimeSpan.Zero, so only a later
        /// time marks a tick as carrying a fresh position.
        /// </summary>
        private TimeSpan lastGeoTime;
        /// <summary>
        /// State built by the previous tick, used as the starting point for the next tick's
        /// BodyState.
        /// </summary>
        private BodyState lastBodyState;

        public InterpolatedRigidBodyCalc(Guid id) : base(id) {
            Name = DefaultName;
            UpdateRate = 1;
            // Assigns the base-class dataSource, which Load later fills with the body-state and
            // input children.
            dataSource = DataSourceFactory.Create(this);
            viewModelFactory = new InterpolatedRigidBodyCalcViewModelFactory(this);

            // create data providers
            geographic2DDataProvider = new ObservationProvider<Geographic2DObservation>(this) {
                Name = "Geographic2D"
            };
            velocityHorizontalDataProvider = new ObservationProvider<VelocityHorizontalObservation>(this) {
                Name = "VelocityHorizontal"
            };
            elevationDataProvider = new ObservationProvider<ElevationObservation>(this) {
                Name = "Elevation"
            };
            headingDataProvider = new ObservationProvider<HeadingObservation>(this) {
                Name = "Heading"
            };
            pitchRollDataProvider = new ObservationProvider<PitchRollObservation>(this) {
                Name = "Pitch/Roll"
            };
            usblDataProvider = new ObservationProvider<UsblObservation>(this) {
                Name = "Usbl"
            };

            // Both flags start false and are only changed by FromXElement, ApplyConfig or the
            // public setters.
            HasUsblHydrophone = false;
            UseObservedVelocity = false;

            // init filters
            ySpeedFilter = new EMAFilterStrategy(10);
            // All three filters start with the same constructor argument; saved XSpeedFilter,
            // YSpeedFilter and ZSpeedFilter elements overwrite their settings later.
            xSpeedFilter = new EMAFilterStrategy(10);
            zSpeedFilter = new EMAFilterStrategy(10);
            FilteredVelocityHorizontalPublisher = new UpdatedDataPublisher<VelocityHorizontalObservation>();
            FilteredVelocityVerticalPublisher = new UpdatedDataPublisher<VelocityVerticalObservation>();

            // The timer is created here but gets no interval until SetUpdateRate, so no tick runs
            // before OnLoaded.
            updateTimer = new NonDriftingTimer() { Callback = Update };
        }

        /// <summary>
        /// Reads the Id attribute first, because the chained constructor needs it to build the
        /// providers and filters; the rest is then read by FromXElement.
        /// </summary>
        public InterpolatedRigidBodyCalc(XElement element) : this((Guid)element.Attribute("Id")) {
            FromXElement(element);
        }

        public override XElement ToXElement(XName name) {
            // The element names written here ("Geographic2D", "PitchRoll" and so on) must match
            // the names FromXElement and ApplyConfig look up, or the settings are lost on reload.
            var element = new XElement(name,
                new XAttribute("Version", 1d), new XAttribute("Type", DefaultName), new XAttribute("Id", Id),
                new XAttribute("HasUsblHydrophone",HasUsblHydrophone),
                new XAttribute("UseObservedVelocity", UseObservedVelocity),
                new XElement("Name", Name),
                new XElement("UpdateRate", UpdateRate),
                geographic2DDataProvider.ToXElement("Geographic2D"),
                velocityHorizontalDataProvider.ToXElement("VelocityHorizontal"),
                elevationDataProvider.ToXElement("Elevation"),
                headingDataProvider.ToXElement("Heading"),
                pitchRollDataProvider.ToXElement("PitchRoll")
            );

            // Each USBL calculation becomes a sibling "Usbl" element; FromXElement and
            // ApplyUsblConfig read all of them back with Elements("Usbl").
            foreach(var calc in usblCalculations) {
                element.Add(calc.ToXElement("Usbl"));
            }

            element.Add(xSpeedFilter.ToXElement("XSpeedFilter"));
            element.Add(ySpeedFilter.ToXElement("YSpeedFilter"));
            element.Add(zSpeedFilter.ToXElement("ZSpeedFilter"));

            return element;
        }

        /// <summary>
        /// Missing child elements are passed on as null to the providers and filters, so what
        /// happens to an absent section depends on their own FromXElement.
        /// </summary>
        public void FromXElement(XElement element) {
            if (element == null) {
                return;
            }

            Name = element.GetElementValue("Name", DefaultName);
            // If UpdateRate is absent, the current value is kept; the value is stored unclamped
            // here and only clamped when OnLoaded calls SetUpdateRate.
            UpdateRate = (double?)element.Element("UpdateRate") ?? UpdateRate;

            geographic2DDataProvider.FromXElement(element.Element("Geographic2D"));
            velocityHorizontalDataProvider.FromXElement(element.Element("VelocityHorizontal"));
            elevationDataProvider.FromXElement(element.Element("Elevation"));
            headingDataProvider.FromXElement(element.Element("Heading"));
            pitchRollDataProvider.FromXElement(element.Element("PitchRoll"));

            // Appends to the existing list without removing entries and without loading the new
            // calculations; Load does that later. Calling this twice on a live instance would
            // therefore duplicate entries, which is why ApplyConfig uses ApplyUsblConfig instead.
            foreach (var usblElement in element.Elements("Usbl")) {
                if (usblElement != null) {
                    usblCalculations.Add(UsblCalculationFactory.CreateFromXElement(usblElement, this, this));
                }
            }

            //hydrophone extension
            if (element.HasAttribute("HasUsblHydrophone"))
                HasUsblHydrophone = element.GetAttributeValue("HasUsblHydrophone", false);
            
            // Unlike HasUsblHydrophone, which keeps its current value when the attribute is
            // absent, UseObservedVelocity is reset to false whenever the attribute is missing.
            if (element.HasAttribute("UseObservedVelocity")) {
                UseObservedVelocity = element.GetAttributeValue("UseObservedVelocity", false);
            }
            else { //default to false for older files
                UseObservedVelocity = false; 
            }

            xSpeedFilter.FromXElement(element.Element("XSpeedFilter"));
            ySpeedFilter.FromXElement(element.Element("YSpeedFilter"));
            zSpeedFilter.FromXElement(element.Element("ZSpeedFilter"));
        }

        /// <summary>
        /// Applies a configuration to an instance that may already be loaded: scalar settings and
        /// providers are overwritten, and USBL calculations are reconciled by Id rather than simply
        /// appended.
        /// </summary>
        public override void ApplyConfig(XElement element) {
            if (element == null) {
                return;
            }

            Name = element.GetElementValue("Name", DefaultName);
            // As in FromXElement, the new rate is not clamped and the timer is not reprogrammed
            // here; only SetUpdateRate changes the interval.
            UpdateRate = (double?)element.Element("UpdateRate") ?? UpdateRate;

            geographic2DDataProvider.ApplyConfig(element.Element("Geographic2D"));
            velocityHorizontalDataProvider.ApplyConfig(element.Element("VelocityHorizontal"));
            elevationDataProvider.ApplyConfig(element.Element("Elevation"));
            headingDataProvider.ApplyConfig(element.Element("Heading"));
            pitchRollDataProvider.ApplyConfig(element.Element("PitchRoll"));

            ApplyUsblConfig(element);

            //hydrophone extension
            if (element.HasAttribute("HasUsblHydrophone"))
                HasUsblHydrophone = element.GetAttributeValue("HasUsblHydrophone", false);

            if (element.HasAttribute("UseObservedVelocity")) {
                UseObservedVelocity = element.GetAttributeValue("UseObservedVelocity", false);
            }
            else { //default to false for older config
                UseObservedVelocity = false;
            }

            xSpeedFilter.FromXElement(element.Element("XSpeedFilter"));
            ySpeedFilter.FromXElement(element.Element("YSpeedFilter"));
            zSpeedFilter.FromXElement(element.Element("ZSpeedFilter"));
        }

        /// <summary>
        /// Brings usblCalculations in line with the "Usbl" elements by Id in three passes: remove,
        /// create, reconfigure. Each calculation's step has its own try/catch, so one failing
        /// calculation does not stop the others. The outer catch absorbs failures such as an
        /// element without an Id, where the Guid cast throws and the remaining passes are skipped.
        /// </summary>
        private void ApplyUsblConfig(XElement element) {
            if (element == null) {
                return;
            }

            try {
                var newElements = element.Elements("Usbl");
                // Lazy query: it is re-evaluated each time Contains is called in the removal pass
                // below.
                var newIds = newElements.Select(i => (Guid)i.Attribute("Id"));
                // Snapshot taken before any change, so calculations created in the second pass are
                // not in it and are not unloaded and reconfigured again in the third pass.
                var currentIds = usblCalculations.Select(i => i.Id).ToList();

                // remove all calcs that are NOT in the new elements
                foreach (var calc in usblCalculations.Where(i => !newIds.Contains(i.Id)).ToList()) {
                    try {
                        // The loop walks a ToList copy, so removing from usblCalculations here
                        // does not break the enumeration. The calculation is taken out of the list
                        // before it is unloaded, so even if Unload throws it is no longer held.
                        usblCalculations.Remove(calc);
                        calc.Unload();
                        calc.OnUnloaded();
                    }
                    catch { }
                }

                // add elements that are NOT in the list
                var newElementsToCreate = newElements.Where(i => !currentIds.Contains((Guid)i.Attribute("Id")));
                foreach (var newElementToCreate in newElementsToCreate) {
                    try {
                        // Created from its element and started with Load then OnLoaded, the same
                        // order used for the whole calculation. Its DataSource is not added to
                        // inputDataSource here.
                        var calc = UsblCalculationFactory.CreateFromXElement(newElementToCreate, this, this);
                        usblCalculations.Add(calc);
                        calc.Load();
                        calc.OnLoaded();
                    }
                    catch { }
                }

                // apply configs to calcs
                var configsToUpdate = newElements.Where(i => currentIds.Contains((Guid)i.Attribute("Id")));
                foreach (var el in configsToUpdate) {
                    // Existing calculations are reconfigured by a full unload, read and reload
                    // cycle, so a new configuration never lands on a running calculation.
                    var calc = usblCalculations.FirstOrDefault(i => i.Id == (Guid)el.Attribute("Id"));
                    if (calc != null) {
                        try {
                            calc.Unload();
                            calc.OnUnloaded();
                            calc.FromXElement(el);
                            
                            calc.Load();
                            calc.OnLoaded();
                        }
                        catch { }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Private setter: outside code must go through SetUpdateRate, which also clamps the value
        /// and reprograms the timer.
        /// </summary>
        public double UpdateRate { get; private set; }

        public BodyStateDataSource BodyStateDataSource => bodyStateDataSource;

        public ObservationProvider<Geographic2DObservation> Geographic2DDataProvider => geographic2DDataProvider;
        public ObservationProvider<VelocityHorizontalObservation> VelocityHorizontalDataProvider => velocityHorizontalDataProvider;
        public ObservationProvider<ElevationObservation> ElevationDataProvider => elevationDataProvider;
        public ObservationProvider<HeadingObservation> HeadingDataProvider => headingDataProvider;
        public ObservationProvider<PitchRollObservation> PitchRollDataProvider => pitchRollDataProvider;
        public ObservationProvider<UsblObservation> UsblDataProvider => usblDataProvider;

        public bool HasUsblHydrophone { get; set; }
        public bool UseObservedVelocity { get; set; }

        /// <summary>
        /// Returns the live list, not a copy, so changes made by callers bypass Load, Unload and
        /// the Id reconciliation.
        /// </summary>
        public List<UsblCalculation> UsblCalculations => usblCalculations;
        /// <summary>
        /// Unloads each calculation before emptying the list; their DataSources are not removed
        /// from inputDataSource here.
        /// </summary>
        public void ClearUsblCalculations() {
            foreach(var calc in usblCalculations) {
                calc.Unload();
            }
            usblCalculations.Clear();
        }

        /// <summary>
        /// Pitch/roll and horizontal velocity are not required: only position, heading and
        /// elevation must be configured.
        /// </summary>
        public bool HasPositionElevationAndHeadingConfigured =>
            Geographic2DDataProvider.IsConfigured && HeadingDataProvider.IsConfigured && ElevationDataProvider.IsConfigured;

        /// <summary>
        /// The getter reads only the X filter; the setter writes X and Y together, which keeps the
        /// two equal as long as they are changed only through this property.
        /// </summary>
        public int HorizontalSpeedFilterPeriod {
            get => xSpeedFilter.Period;
            set {
                xSpeedFilter.Period = value;
                ySpeedFilter.Period = value;
            }
        }

        public int VerticalSpeedFilterPeriod {
            get => zSpeedFilter.Period;
            set {
                zSpeedFilter.Period = value;
            }
        }

        public void ResetHorizontalSpeedFilter() {
            xSpeedFilter.Reset();
            ySpeedFilter.Reset();
        }

        public void ResetVerticalSpeedFilter() {
            zSpeedFilter.Reset();
        }

        /// <summary>
        /// Must run before OnLoaded: it creates bodyStateDataSource and inputDataSource, which
        /// Update and the publishing helpers dereference. It then loads each provider and USBL
        /// calculation and attaches their DataSources under the input node.
        /// </summary>
        public override void Load() {
            bodyStateDataSource =
                DataSourceFactory
                    .CreateBodyStateSource(UniqueName.CreateForNamespace(Id, "BodyState", "Result", null), 30);
            // Factories rather than instances, so the edit and status view models are only built
            // when the data source asks for them.
            bodyStateDataSource.CreateConfigurationContext =
                () => new EditInterpolatedBodyStateCalcViewModel(this, Framework.DialogButtons.Ok | Framework.DialogButtons.Cancel);
            bodyStateDataSource.ViewConfigurationContext =
                () => new StatusInterpolatedRigidBodyCalcViewModel(this);
            inputDataSource = DataSourceFactory.Create(UniqueName.CreateForNamespace(Id, "Input", null, null));

            dataSource.AddChild(bodyStateDataSource);
            dataSource.AddChild(inputDataSource);

            geographic2DDataProvider.Load();
            velocityHorizontalDataProvider.Load();
            elevationDataProvider.Load();
            headingDataProvider.Load();
            pitchRollDataProvider.Load();
            usblDataProvider.Load();

            inputDataSource.AddChild(geographic2DDataProvider.DataSource);
            inputDataSource.AddChild(velocityHorizontalDataProvider.DataSource);
            inputDataSource.AddChild(elevationDataProvider.DataSource);
            inputDataSource.AddChild(headingDataProvider.DataSource);
            inputDataSource.AddChild(pitchRollDataProvider.DataSource);

            if (usblCalculations != null) {
                foreach (var calc in usblCalculations) {
                    calc.Load();
                    inputDataSource.AddChild(calc.DataSource);
                }
            }
        }

        /// <summary>
        /// SetUpdateRate runs last, so the timer only gets an interval after every provider and
        /// USBL calculation has finished OnLoaded.
        /// </summary>
        public override void OnLoaded() {
            geographic2DDataProvider.OnLoaded();
            elevationDataProvider.OnLoaded();
            headingDataProvider.OnLoaded();
            pitchRollDataProvider.OnLoaded();
            velocityHorizontalDataProvider.OnLoaded();

            if (usblCalculations != null) {
                foreach (var calc in usblCalculations) {
                    calc.OnLoaded();
                }
            }

            SetUpdateRate(UpdateRate);
        }

        public override void Unload() {
            // The interval is set to Constants.Never before Dispose, and providers are unloaded
            // only afterwards, so Update is no longer scheduled while its inputs are being torn
            // down.
            updateTimer.Interval = Constants.Never;
            updateTimer.Dispose();

            geographic2DDataProvider.Unload();
            velocityHorizontalDataProvider.Unload();
            elevationDataProvider.Unload();
            headingDataProvider.Unload();
            pitchRollDataProvider.Unload();

            if (usblCalculations != null) {
                foreach (var calc in usblCalculations) {
                    calc.Unload();
                }
            }
        }

        public override void OnUnloaded() {
            geographic2DDataProvider.OnUnloaded();
            velocityHorizontalDataProvider.OnUnloaded();
            elevationDataProvider.OnUnloaded();
            headingDataProvider.OnUnloaded();
            pitchRollDataProvider.OnUnloaded();

            if (usblCalculations != null) {
                foreach (var calc in usblCalculations) {
                    calc.OnUnloaded();
                }
            }
        }

        /// <summary>
        /// Derives horizontal speed from two successive valid positions. The latitude difference
        /// goes through ySpeedFilter and the longitude difference through xSpeedFilter, each
        /// divided by the local metres-per-degree factor and by the elapsed seconds. It returns
        /// null on the first valid position, on invalid input, and when the step is under 1 ms.
        /// </summary>
        private VelocityHorizontalObservation UpdateHorizontalVelocity(Geographic2DObservation currentGeographic2DObs) {
            if (currentGeographic2DObs != null &&
                    currentGeographic2DObs.Geographic2D.IsValid &&
                    currentGeographic2DObs.SystemTime > TimeSpan.MinValue) { // must be > min to not be invalid

                var speedX = Speed.Invalid;
                var speedY = Speed.Invalid;

                // try calculation speed
                try {
                    if (prevGeographic2DObs != null && prevGeographic2DObs.SystemTime > TimeSpan.MinValue) { // must be > min to not be invalid
                        var timeDiff = currentGeographic2DObs.SystemTime - prevGeographic2DObs.SystemTime;

                        // Requires at least 1 ms between fixes, which avoids dividing by zero or
                        // by a tiny interval. For example, fixes at 10.0 s and 10.5 s give
                        // timeDiff.TotalSeconds = 0.5.
                        if (timeDiff.TotalMilliseconds >= 1) {
                            double metersNorthPerDegree = 0;
                            double metersEastPerDegree = 0;
                            // The factors are computed at the current latitude, because metres per
                            // degree of longitude change with latitude.
                            Geodesy.Instance.Working.MetersPerDegree(currentGeographic2DObs.Geographic2D.Lat.DecimalDegrees, ref metersNorthPerDegree, ref metersEastPerDegree);
                            var dPos = currentGeographic2DObs.Geographic2D - prevGeographic2DObs.Geographic2D;

                            speedY = Speed.FromMetersPerSecond(ySpeedFilter.Filter(dPos.Lat.DecimalDegrees / metersNorthPerDegree / timeDiff.TotalSeconds));
                            speedX = Speed.FromMetersPerSecond(xSpeedFilter.Filter(dPos.Lon.DecimalDegrees / metersEastPerDegree / timeDiff.TotalSeconds));
                        }
                    }
                }
                catch { }

                // The previous position is replaced by every valid position, even when no speed
                // was produced, so a 0.5 ms gap moves the baseline forward and the next fix is
                // compared with it.
                prevGeographic2DObs = currentGeographic2DObs;

                if (speedX.IsValid && speedY.IsValid) {
                    return new VelocityHorizontalObservation(currentGeographic2DObs.SystemTime, ReferenceFrame.World, speedX, speedY);
                }
            }

            return null;
        }

        /// <summary>
        /// Vertical counterpart of UpdateHorizontalVelocity: the elevation difference in metres
        /// divided by elapsed seconds, passed through zSpeedFilter. It returns null on the first
        /// observation, when the step is under 1 ms, and when the elevation difference is invalid.
        /// </summary>
        private VelocityVerticalObservation UpdateVerticalVelocity(ElevationObservation currentElevationObs) {
            if (currentElevationObs == null) {
                return null;
            }

            var speed = Speed.Invalid;

            // try calculation speed
            try {
                if (currentElevationObs != null && prevElevationObs != null && prevElevationObs.SystemTime > TimeSpan.MinValue) // must be > min to not be invalid
                {
                    var timeDiff = currentElevationObs.SystemTime - prevElevationObs.SystemTime;
                    
                    if (timeDiff.TotalMilliseconds >= 1) {
                        var elevDiff = currentElevationObs.Elevation - prevElevationObs.Elevation;

                        if (elevDiff.IsValid) {
                            speed = Speed.FromMetersPerSecond(zSpeedFilter.Filter(elevDiff.Metres / timeDiff.TotalSeconds));
                        }
                    }
                }
            }
            catch { }

            // Any non-null observation becomes the new baseline, even one whose elevation
            // difference was invalid.
            prevElevationObs = currentElevationObs;

            if (speed.IsValid) {
                return new VelocityVerticalObservation(currentElevationObs.SystemTime, speed);
            }

            return null;
        }

        /// <summary>
        /// Timer callback that builds one BodyState per tick. timeUpdated is non-null only when the
        /// geographic time advanced; for example, a time equal to lastGeoTime leaves it null.
        /// Elevation runs before the horizontal velocity and position steps, so the vertical speed
        /// it sets is already on bs when PublishLinearVelocityObservation reads VelocityUp.
        /// </summary>
        private void Update(object state) {
            var geoTime = Geographic2DDataProvider.CurrentObservation?.SystemTime;
            TimeSpan? timeUpdated = null;

            if (geoTime.HasValue && geoTime.Value > lastGeoTime) {
                timeUpdated = geoTime.Value;
                lastGeoTime = geoTime.Value;
            }

            // Stamped with lastGeoTime rather than the clock, so on ticks without a new position
            // the state keeps the previous geographic time.
            var bs = lastBodyState == null ? new BodyState { SystemTime = lastGeoTime } : new BodyState(lastBodyState) { SystemTime = lastGeoTime };

            UpdateElevation(bs, timeUpdated);
            UpdateHeading(bs, timeUpdated);
            UpdatePitchRoll(bs, timeUpdated);
            UpdateVelocityHorizontal(bs, timeUpdated);
            // Called without the geographic time, unlike the other steps, and after
            // UpdateVelocityHorizontal, so derived velocity is only attempted once observed
            // velocity has been checked.
            UpdateGeographic2D(bs);

            lastBodyState = bs;
            // Old data is cleared only after everything has been published, so every step in this
            // tick sees the same provider contents.
            UpdateProviders();
        }

        private void UpdateProviders() {
            geographic2DDataProvider.ClearOldData();
            elevationDataProvider.ClearOldData();
            headingDataProvider.ClearOldData();
            pitchRollDataProvider.ClearOldData();
            velocityHorizontalDataProvider.ClearOldData();
        }

        private void UpdateGeographic2D(BodyState bs) {
            // Its return value feeds velocity derivation; null here leads to the horizontal
            // velocity on bs being cleared below.
            var geographic2DObs = geographic2DDataProvider.PublishIfNew(bodyStateDataSource.Geo2DDataSource, bs.SetGeographic2DObservation, null);

            // Derived horizontal velocity is used only when the observed velocity provider is not
            // valid; otherwise UpdateVelocityHorizontal has already supplied it this tick.
            if (!velocityHorizontalDataProvider.IsValid) {
                if (geographic2DObs != null) {
                var velObs = UpdateHorizontalVelocity(geographic2DObs);

                    if (velObs != null) {
                        bs.SetVelocityHorizontalObservation(velObs);

                        // publish filtered velocities
                        FilteredVelocityHorizontalPublisher.SetData(velObs);
                        // The filtered velocity is published to the same VelocityHorzDataSource
                        // that observed velocity uses, so consumers see one horizontal-velocity
                        // stream from either source.
                        FilteredVelocityHorizontalPublisher.PublishIfNew(bodyStateDataSource.VelocityHorzDataSource);

                        PublishLinearVelocityObservation(bs);
                    }
                }
                else {
                    bs.SetVelocityHorizontalObservation(null);
                }
            }
        }

        private void UpdateElevation(BodyState bs, TimeSpan? geo2DSystemTime) {
            // Vertical velocity is always derived from elevation here; no observed vertical
            // velocity input exists in this class.
            var elevationObs = elevationDataProvider.PublishIfNew(bodyStateDataSource.ElevationDataSource, bs.SetElevationObservation, geo2DSystemTime);

            // calculate "fake" velocity observation
            if (elevationObs != null) {
                var velObs = UpdateVerticalVelocity(elevationObs);
                if (velObs != null) {
                    bs.SetVelocityVerticalObservation(velObs);

                    // publish filtered velocity
                    FilteredVelocityVerticalPublisher.SetData(velObs);
                    FilteredVelocityVerticalPublisher.PublishIfNew(bodyStateDataSource.VelocityVertDataSource);
                }
            }
            else {
                // Clearing on ticks without a new elevation keeps bs from carrying a vertical
                // speed that does not match the current elevation.
                bs.SetVelocityVerticalObservation(null);
            }
        }

        private void UpdateHeading(BodyState bs, TimeSpan? geo2DSystemTime) {
            headingDataProvider.PublishIfNew(bodyStateDataSource.HeadingDataSource, bs.SetHeadingObservation, geo2DSystemTime);
        }

        private void UpdatePitchRoll(BodyState bs, TimeSpan? geo2DSystemTime) {
            pitchRollDataProvider.PublishIfNew(bodyStateDataSource.PitchRollDataSource, bs.SetPitchRollObservation, geo2DSystemTime);
        }

        /// <summary>
        /// Publishes observed velocity only while its provider is valid; otherwise
        /// UpdateGeographic2D derives the velocity from position instead.
        /// </summary>
        private void UpdateVelocityHorizontal(BodyState bs, TimeSpan? geo2DSystemTime) {
            if (velocityHorizontalDataProvider.IsValid) {
                velocityHorizontalDataProvider.PublishIfNew(bodyStateDataSource.VelocityHorzDataSource, bs.SetVelocityHorizontalObservation, geo2DSystemTime);

                // convert to linear velocity model
                PublishLinearVelocityObservation(bs);
            }
        }

        /// <summary>
        /// Emits a world-frame linear velocity only when east and north are both valid. An invalid
        /// up component is replaced by Speed.Zero rather than blocking publication, so an
        /// east/north pair with no elevation data still produces an observation with zero vertical
        /// speed.
        /// </summary>
        private void PublishLinearVelocityObservation(BodyState bs) {
            var velEast = bs.VelocityEast;
            var velNorth = bs.VelocityNorth;
            var velUp = bs.VelocityUp;

            if (velEast.IsValid && velNorth.IsValid) {
                bodyStateDataSource.PublishObservation(new LinearVelocityObservation(
                    bs.SystemTime,
                    ReferenceFrame.World,
                    velEast,
                    velNorth,
                    (velUp.IsValid ? velUp : Speed.Zero)));
            }
        }

        public override void AddAlarms(ICommonAlarmService service) {
            base.AddAlarms(service);

            geographic2DDataProvider.AddAlarms(service);
            velocityHorizontalDataProvider.AddAlarms(service);
            elevationDataProvider.AddAlarms(service);
            headingDataProvider.AddAlarms(service);
            pitchRollDataProvider.AddAlarms(service);
            usblDataProvider.AddAlarms(service);
        }

        public override void RemoveAlarms(ICommonAlarmService service) {
            base.RemoveAlarms(service);

            geographic2DDataProvider.RemoveAlarms(service);
            velocityHorizontalDataProvider.RemoveAlarms(service);
            elevationDataProvider.RemoveAlarms(service);
            headingDataProvider.RemoveAlarms(service);
            pitchRollDataProvider.RemoveAlarms(service);
            usblDataProvider.RemoveAlarms(service);

            // Also removes alarms embedded under this calculation's Id, beyond those the base
            // class and providers remove.
            service.RemoveEmbedded(Id);
        }

        /// <summary>
        /// Clamps the rate to [0.1, 20] Hz, stores it and converts it to a period: 5 Hz gives 200
        /// ms, 50 Hz is clamped to 20 Hz and gives 50 ms, and 0 is clamped to 0.1 Hz and gives 10
        /// s, so the division never sees zero.
        /// </summary>
        public void SetUpdateRate(double value) {
            var clampedRateHz = MathHelpers.Clamp(value, MinUpdateRate, MaxUpdateRate);

            UpdateRate = clampedRateHz;
            updateTimer.Interval = TimeSpan.FromSeconds(1 / clampedRateHz); // remember this is in Hz not actual seconds
        }
    }
}
