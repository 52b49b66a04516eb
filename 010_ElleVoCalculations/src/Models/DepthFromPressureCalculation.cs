/*
 * Turns pressure observations into elevation observations on a timer, and republishes every input
 * and gravity term it used as child data sources. Pressure, position and atmospheric-pressure
 * observers push data in through the On...Observation handlers. Pressure keeps only the latest
 * value and raises a flag, while position and atmospheric pressure are kept in short time-windowed
 * queues. Each timer tick that finds the flag set runs ProcessPressure, which matches position and
 * atmospheric pressure to the pressure's timestamp, forms net pressure, applies one of three
 * pressure-to-depth methods and publishes the results. OnLoaded reconnects persisted inputs,
 * resolves the selected profile and starts the timer, and Unload stops it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Acoustics.Models;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.SeaWaterCalcs;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Calculations.ViewModels;
using ElleVo.NavViewCore.Observations;
using static ElleVo.Common.SeaWaterCalcs.SeaWaterCalcs;
using static System.Threading.Interlocked;
// ReSharper disable InconsistentNaming


namespace ElleVo.Calculations.Models
{
    /// <summary>
    /// Acts as its own configuration object, since it implements the config interface, so the view
    /// model factory and the XML helpers read and write it directly. The root data source built
    /// from this instance owns the elevation output, an Inputs branch and the gravity branches.
    /// </summary>
    public class DepthFromPressureCalculation : Calculation, IDepthFromPressureCalculationConfig, IFullContextDataSource
    {
        /// <summary>
        /// Builds the data-source tree and sets defaults: UNESCO method, the code of a new
        /// Eos80DynamicDepth3, gravity gradient on with Unesco83GravityGradient, the UNESCO83
        /// gravity equation, no profile, zero C-O correction and a 500 ms interval. The timer is
        /// not started here.
        /// </summary>
        public DepthFromPressureCalculation(Guid id, ISoundVelocityProfileProvider svpProvider)
            : base(id)
        {
            Id = id;
            Name = DepthFromPressureDataSourceId;
            this.svpProvider = svpProvider;

            // Fallback position, used whenever real-time position is off or no position
            // observation is found.
            Location = Geographic2D.Default;

            // These queues are bounded by time, not by count: each handler drops entries older
            // than MaxRecentTimeSpan relative to the newest.
            recentAtmosphericPressureData = new ConcurrentQueue<PressureObservation>();
            recentGeographic2DObservations = new ConcurrentQueue<Geographic2DObservation>();


            PressureToDepthMethod = PressureToDepthMethod.Unesco;
            // Only the code is stored. The property setter resolves it to a method instance from
            // GeopotentialMethodBase.GeopotentialCtdMethods.
            GeopotentialCtdMethodCode = new Eos80DynamicDepth3().Code;

            // The root must exist before the elevation, input and gravity children are attached to
            // it.
            dataSource = DataSourceFactory.Create(this);
            elevationDataSource = new DataSource<ElevationObservation>(
                UniqueName.CreateForNamespace(Id, "Elevation"));
            elevationDataSource.Configuration = () => this;
            dataSource.AddChild(elevationDataSource);

            {
                // The Inputs branch republishes, for every processed observation, each value that
                // went into the depth, so a result can be traced back to its inputs.
                inputDataSource = DataSourceFactory.Create(UniqueName.CreateForNamespace(Id, "Inputs"));
                inputPressure = new DataSource<PressureObservation>(
                    UniqueName.CreateForNamespace(inputDataSource.Id, "Pressure"));
                inputCorrectedPressureDataSource = new DataSource<PressureObservation>(
                    UniqueName.CreateForNamespace(inputDataSource.Id, "CorrectedPressure",
                        "Corrected Pressure (raw + c-o)"));
                inputAtmosphericPressure = new DataSource<PressureObservation>(
                    UniqueName.CreateForNamespace(inputDataSource.Id, "AtmosphericPressure", "Atmospheric Pressure"));
                inputNetPressureDataSource = new DataSource<PressureObservation>(
                    UniqueName.CreateForNamespace(inputDataSource.Id, "InputNetPressure", "Net Pressure (corrected minus atmospheric pressure)"));
                inputLocation = Geographic2DDataSource.Create(inputDataSource.Id, "Location",
                    () => Geodesy.Instance.Working);
                inputDensity = new DataSource<DensityObservation>(
                    UniqueName.CreateForNamespace(inputDataSource.Id, "Density"));
                inputCalculationTypeDataSource = new DataSource<StringObservation>(
                    UniqueName.CreateForNamespace(inputDataSource.Id, "CalcType", "Calculation Type"));
                inputDataSource.AddChild(inputPressure);
                inputDataSource.AddChild(inputCorrectedPressureDataSource);
                inputDataSource.AddChild(inputAtmosphericPressure);
                inputDataSource.AddChild(inputNetPressureDataSource);
                inputDataSource.AddChild(inputLocation);
                inputDataSource.AddChild(inputDensity);
                inputDataSource.AddChild(inputCalculationTypeDataSource);
                dataSource.AddChild(inputDataSource);
            }


            viewModelFactory = new ConfigDepthFromPressureCalculationViewModelFactory(this, svpProvider);

            ApplyGravityGradient = true;
            GravityGradient = Unesco83GravityGradient;

            GravityEquation = GravityEquation.UNESCO83;
            // Assigning through the property also resets SelectedCtdId to Empty and rebuilds the
            // lazy profile.
            SelectedCtd = null;
            PressureCMinusO = Pressure.Zero;


            //
            // Gravity calcs....
            //
            SurfaceGravityDataSource = dataSource.AddChild<DoubleObservation>("SurfaceGravity", "Surface Gravity");
            WaterColumnGravityDataSource =
                dataSource.AddChild<DoubleObservation>("WaterColumnGravity", "Water Column Gravity");
            GravityGradientDataSource = dataSource.AddCacheableChild<DoubleObservation>("GravityGradient");
            GravityEquationDataSource = dataSource.AddCacheableChild<StringObservation>("GravityEquation");


            //
            // We'll run decently at 2hz default (It will run at 20hz, but will spend 80% idle.)
            //
            _updateInterval = TimeSpan.FromMilliseconds(500);

            // Ensures Profile is set before the first calculation; it yields an empty list until a
            // profile is selected.
            SetupLazyProfile();
        }

        /// <summary>
        /// Runs the defaulting constructor first, then overlays the stored name and config. The Id
        /// attribute must be present and parse as a Guid, or the cast throws.
        /// </summary>
        public DepthFromPressureCalculation(XElement element, ISoundVelocityProfileProvider svpProvider) : this(
            (Guid)element.Attribute("Id"), svpProvider)
        {
            FromXElement(element);
        }

        public override XElement ToXElement(XName name)
        {
            // Writes the Version, Type and Id attributes, the Name, and a Config element built by
            // DepthFromPressureConfigUtils; FromXElement reads back the Name and Config.
            return new XElement(name,
                new XAttribute("Version", 1.0),
                new XAttribute("Type", CalculationType),
                new XAttribute("Id", Id),
                new XElement("Name", Name),
                DepthFromPressureConfigUtils.ToXml("Config", this)
            );
        }

        public void FromXElement(XElement element)
        {
            // A missing Name falls back to the default; a missing Config leaves the constructor
            // defaults in place.
            Name = (string)element.Element("Name") ?? DepthFromPressureDataSourceId;
            var configElement = element.Element("Config");
            if (configElement != null)
            {
                var config = DepthFromPressureConfigUtils.FromXml(configElement);
                this.UpdateFromConfig(config);
            }
        }

        public DataSource<ElevationObservation> ElevationDataSource => elevationDataSource;
        public DataSource<PressureObservation> InputPressureDataSource => inputPressure;

        
        public TimeSpan UpdateInterval
        {
            get => _updateInterval;
            set
            {
                // Setting the same value does nothing. Any change stops the current timer and
                // starts a new one that uses the new value as both due time and period.
                if (_updateInterval != value)
                {
                    StopTimer();
                    _updateInterval = value;
                    StartTimer();
                }
            }
        }

        public PressureToDepthMethod PressureToDepthMethod
        {
            get => _pressureToDepthMethod;
            set => _pressureToDepthMethod = value;
        }

        public bool HasRealTimePosition { get; set; }

        public bool HasRealTimeAtmosphericPressure { get; set; }

        public Geographic2D Location { get; set; }

        public Pressure AtmosphericPressure { get; set; }

        public Density Density { get; set; }

        public bool ApplyGravityGradient { get; set; }

        public double GravityGradient { get; set; }

        public GravityEquation GravityEquation { get; set; }

        public string GeopotentialCtdMethodCode
        {
            get => geopotentialCtdMethod?.Code;
            set
            {
                if (geopotentialCtdMethod?.Code == value) return;
                // An unknown code leaves the method null, and the getter then returns null.
                geopotentialCtdMethod = GeopotentialMethodBase.GeopotentialCtdMethods.FirstOrDefault(i => i.Code == value);
            }
        }

        public Guid SelectedCtdId { get; set; }
        

        public SoundVelocityProfile SelectedCtd
        {
            get => selectedCtd;
            set
            {
                // SelectedCtdId is kept in step so the choice can be persisted and later resolved
                // again in OnLoaded; the lazy profile is rebuilt for the new selection.
                selectedCtd = value;
                SelectedCtdId = value?.Id ?? Guid.Empty;
                SetupLazyProfile();
            }
        }

        /// <summary>
        /// Added to the raw pressure before atmospheric pressure is subtracted, both in GetDepth
        /// and in ProcessPressure.
        /// </summary>
        public Pressure PressureCMinusO { get; set; }

        private void SetupLazyProfile()
        {
            // Replacing the Lazy makes the next Profile.Value rebuild the pressure/density list
            // from the current SelectedCtd. The list is built once and reused until the profile
            // changes.
            Profile = new Lazy<IList<PressureDensityValue>>(() =>
            {
                if (SelectedCtd == null) return new List<PressureDensityValue>();
                return SelectedCtd.Select(i => new PressureDensityValue { Density = i.Density, Pressure = i.Pressure })
                    .ToList();
            });
        }

        private Lazy<IList<PressureDensityValue>> Profile { get; set; }

        /// <summary>
        ///     Last known Observation.
        /// </summary>
        public PressureObservation PressureObs { get; private set; }

        public DataSourcePersistence LocationPersistence { get; set; }

        public DataSource<Geographic2DObservation> LocationDataSource
        {
            get
            {
                // Reports None when no observer exists. The setter swaps the observer through
                // ObservationObserver.Update and attaches OnPositionObservation to the new source.
                if (positionObserver == null) return DataSource<Geographic2DObservation>.None;
                return positionObserver.DataSource;
            }
            set
            {
                if (value == DataSource<Geographic2DObservation>.None)
                {
                    ObservationObserver.Update(ref positionObserver, null, OnPositionObservation);
                }

                ObservationObserver.Update(ref positionObserver, value, OnPositionObservation);
            }
        }

        public DataSourcePersistence PressurePersistence { get; set; }

        public DataSource<PressureObservation> PressureDataSource
        {
            get
            {
                // Same observer pattern as LocationDataSource, wired to OnPressureObservation.
                if (pressureObserver == null) return DataSource<PressureObservation>.None;
                return pressureObserver.DataSource;
            }
            set
            {
                if (value == DataSource<PressureObservation>.None)
                {
                    ObservationObserver.Update(ref pressureObserver, null, OnPressureObservation);
                }

                ObservationObserver.Update(ref pressureObserver, value, OnPressureObservation);
            }
        }

        public DataSourcePersistence AtmosphericPersistence { get; set; }

        public DataSource<PressureObservation> AtmosphericPressureDataSource
        {
            get
            {
                // Same observer pattern, wired to OnAtmosphericPressureObservation.
                if (atmosphericPressureObserver == null) return DataSource<PressureObservation>.None;
                return atmosphericPressureObserver.DataSource;
            }
            set
            {
                if (value == DataSource<PressureObservation>.None)
                {
                    ObservationObserver.Update(ref atmosphericPressureObserver, null, OnAtmosphericPressureObservation);
                }

                ObservationObserver.Update(ref atmosphericPressureObserver, value, OnAtmosphericPressureObservation);
            }
        }

        public void FromConfig(IDepthFromPressureCalculationConfig config)
        {
            this.UpdateFromConfig(config);
        }

        #region Input processing...

        private void OnPressureObservation(object arg1, PressureObservation arg2)
        {
            // Only the latest observation is kept, so several observations arriving within one
            // timer period collapse into one calculation. The flag is set after PressureObs is
            // stored, so TimerTick reads the new value.
            PressureObs = arg2;
            Exchange(ref hasNewData, 1);
        }

        private void OnPositionObservation(object arg1, Geographic2DObservation arg2)
        {
            // Stores the latest position, appends it to the queue, then trims from the head while
            // the oldest entry is more than MaxRecentTimeSpan older than the new one. For example,
            // with entries at 0 s and 3 s, adding 6 s removes 0 s (a 6 s gap is over 5 s) and
            // keeps 3 s. The binary search later assumes entries arrive in ascending SystemTime.
            currentGeo = arg2;

            recentGeographic2DObservations.Enqueue(arg2);
            while (recentGeographic2DObservations.TryPeek(out var first) &&
                   (arg2.SystemTime - first.SystemTime) > MaxRecentTimeSpan
                   && recentGeographic2DObservations.TryDequeue(out first))
            {
            }
        }

        private void OnAtmosphericPressureObservation(object arg1, PressureObservation arg2)
        {
            // Uses the same time-window trimming as the position handler, applied to atmospheric
            // pressure.
            currentAtmospheric = arg2;

            recentAtmosphericPressureData.Enqueue(arg2);
            while (recentAtmosphericPressureData.TryPeek(out var first) &&
                   (arg2.SystemTime - first.SystemTime) > MaxRecentTimeSpan
                   && recentAtmosphericPressureData.TryDequeue(out first))
            {
            }
        }

        #endregion

        #region Boilerplates...

        /// <inheritdoc />
        public override void Load()
        {
        }

        /// <inheritdoc />
        public override void OnLoaded()
        {
            // Resolves the persisted profile id against the provider's profiles. If none matches,
            // SelectedCtd becomes null and the id resets to Empty.
            if (svpProvider != null && SelectedCtdId != Guid.Empty)
            {
                SelectedCtd = svpProvider.SoundVelocityProfiles.FirstOrDefault(s => s.Id == SelectedCtdId);
            }

            if (LocationPersistence != null)
            {
                // Each persisted input is looked up and reconnected before its observer is loaded.
                // A source of another type yields null through the as cast.
                LocationDataSource = LocationPersistence.FindDataSource() as DataSource<Geographic2DObservation>;
                if (this.positionObserver != null) this.positionObserver.Load();
            }

            if (PressurePersistence != null)
            {
                PressureDataSource = PressurePersistence.FindDataSource() as DataSource<PressureObservation>;
                if (this.pressureObserver != null) pressureObserver.Load();
            }

            if (AtmosphericPersistence != null)
            {
                AtmosphericPressureDataSource = AtmosphericPersistence.FindDataSource() as DataSource<PressureObservation>;
                if (this.atmosphericPressureObserver != null) atmosphericPressureObserver.Load();
            }

            StartTimer();
        }

        /// <inheritdoc />
        public override void Unload()
        {
            // Stops the timer first so no further ticks are scheduled while the observers are
            // unloaded.
            StopTimer();
            if (this.positionObserver != null) this.positionObserver.Unload();
            if (this.pressureObserver != null) pressureObserver.Unload();
            if (this.atmosphericPressureObserver != null) atmosphericPressureObserver.Unload();
        }

        /// <inheritdoc />
        public override void OnUnloaded()
        {
        }

        #endregion

        #region Timer Update...

        private void StartTimer()
        {
            // Stopping first keeps at most one timer from this instance live.
            StopTimer();
            updateTimer = new Timer(TimerTick, null, UpdateInterval, UpdateInterval);
        }

        private void StopTimer()
        {
            var timer = updateTimer;
            // CompareExchange ensures that only the caller that actually clears updateTimer
            // disposes it, so concurrent stops never dispose the same timer twice.
            if (timer != null && CompareExchange(ref updateTimer, null, timer) == timer)
            {
                timer.Dispose();
            }
        }

        /// <summary>
        ///     Work without any dependency services...
        /// </summary>
        public Length GetDepth(Pressure pressure, Pressure atmosphericInput)
        {
            // Uses the current system time, not an observation time, to pick the real-time
            // position, and falls back to Location when nothing is found.
            var systemTime = TimeController.SystemNow;
            var geo = Location;
            if (HasRealTimePosition)
            {
                var observation = GetGeoObservation(systemTime);
                if (observation != null) geo = observation.Geographic2D;
            }

            // Net pressure is raw plus the C-O correction minus the caller's atmospheric value;
            // for example 2000 + 5 - 1013 = 992 in the same unit.
            var netPressure = pressure + PressureCMinusO - atmosphericInput;
            // Disabling the gradient passes 0 and leaves GravityGradient stored for when it is
            // re-enabled.
            var gravityGradient = ApplyGravityGradient ? GravityGradient : 0;
            switch (PressureToDepthMethod)
            {
                case PressureToDepthMethod.Unesco:
                    return PressureToDepthUnesco(netPressure, geo.Lat, GravityEquation, gravityGradient);
                case PressureToDepthMethod.Density:
                    return PressureToDepthMeanDensity(geo.Lat, netPressure, Density, GravityEquation, gravityGradient,
                        out _, out _);
                case PressureToDepthMethod.Dynamic:
                    // The dynamic method needs a selected profile. Without one, Profile yields an
                    // empty list.
                    return UnescoTrueDepth(geo.Lat, netPressure, Profile.Value, GravityEquation, gravityGradient, geopotentialCtdMethod, out _, out _);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public Pressure DepthToPressure(Length depth, Pressure atmosphericInput)
        {
            // Picks the position the same way GetDepth does. Only depth, latitude, method and
            // Density feed the conversion, and the caller's atmospheric pressure is added to the
            // result.
            var systemTime = TimeController.SystemNow;
            var geo = Location;
            if (HasRealTimePosition)
            {
                var observation = GetGeoObservation(systemTime);
                if (observation != null) geo = observation.Geographic2D;
            }

            return SeaWaterCalcs.DepthToPressure(depth, geo.Lat, PressureToDepthMethod, Density) + atmosphericInput;
        }

        /// <summary>
        ///     Process a pressure observation.
        /// </summary>
        public ElevationObservation ProcessPressure(PressureObservation obs)
        {
            // Every lookup uses the pressure observation's own SystemTime, so position and
            // atmospheric pressure are matched to when the pressure was measured, not to when the
            // tick ran.
            var systemTime = obs.SystemTime;
            var atmosphericPressureObs = AtmosphericPressure;
            PressureObservation atmosphericObs = null;
            // With real-time atmospheric pressure on, the configured AtmosphericPressure is only a
            // fallback. If no observation is found, atmosphericObs stays null, and null is what
            // gets published.
            if (HasRealTimeAtmosphericPressure)
            {
                atmosphericObs = GetAtmosphericPressureObservation(systemTime);
                if (atmosphericObs != null) atmosphericPressureObs = atmosphericObs.Pressure;
            }
            else
            {
                // Without real-time input, an observation carrying the fixed value is built so the
                // Inputs branch still shows what was used.
                atmosphericObs = new PressureObservation(systemTime, atmosphericPressureObs);
            }

            var geo = Location;
            Geographic2DObservation geographic2DObservation = null;
            if (HasRealTimePosition)
            {
                geographic2DObservation = GetGeoObservation(systemTime);
                if (geographic2DObservation != null) geo = geographic2DObservation.Geographic2D;
            }
            else
            {
                geographic2DObservation = new Geographic2DObservation(systemTime, geo);
            }

            // A zero CRS code is filled with the working geodesy's 2D CRS code before the location
            // is published.
            if (geographic2DObservation != null && geographic2DObservation.Geographic2D.CrsCode == 0)
            {
                geographic2DObservation.Geographic2D.CrsCode = Geodesy.Instance.Working.Geog2DCrsCode;
            }

            // Both start as Invalid. The Dynamic case never assigns sigmaDepth, so it is published
            // as Length.Invalid.
            var depth = Length.Invalid;
            var sigmaDepth = Length.Invalid;
            var correctedPressure = obs.Pressure + PressureCMinusO;
            var netPressure = correctedPressure - atmosphericPressureObs;
            var gravityGradient = ApplyGravityGradient ? GravityGradient : 0;
            // These gravity values are kept for the UNESCO case. The Density and Dynamic cases
            // replace them with the surface and resultant gravity that their routines report.
            var surfaceGravity = CalculateSurfaceGravity(geo.Lat, GravityEquation);
            var resultantGravity = CalculateGradientGravity(surfaceGravity, netPressure, gravityGradient);
            switch (PressureToDepthMethod)
            {
                case PressureToDepthMethod.Unesco:
                    {
                        depth = PressureToDepthUnesco(netPressure, geo.Lat, GravityEquation, gravityGradient);
                        // The pressure uncertainty goes through the same conversion as a pressure
                        // value to give a depth uncertainty.
                        sigmaDepth = PressureToDepthUnesco(obs.SigmaPressure, geo.Lat, GravityEquation, gravityGradient);
                        break;
                    }
                case PressureToDepthMethod.Density:
                    {
                        depth = PressureToDepthMeanDensity(geo.Lat, netPressure, Density, GravityEquation,
                            gravityGradient, out var surface, out var resultant);
                        surfaceGravity = surface;
                        resultantGravity = resultant;
                        sigmaDepth = PressureToDepthDensity(obs.SigmaPressure, geo.Lat, Density, GravityEquation,
                            gravityGradient);
                        break;
                    }

                case PressureToDepthMethod.Dynamic:
                    {
                        depth = UnescoTrueDepth(geo.Lat, netPressure, Profile.Value,
                            GravityEquation, gravityGradient, geopotentialCtdMethod, out var surface, out var resultant);
                        surfaceGravity = surface;
                        resultantGravity = resultant;
                        break;
                    }
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // measured as positive, not absolute...
            var elevationObservation = new ElevationObservation(systemTime, depth.Inverse(), sigmaDepth);
            // Elevation is published first, then each input and gravity term, all stamped with the
            // observation's time.
            elevationDataSource.Publish(elevationObservation);
            inputAtmosphericPressure.Publish(atmosphericObs);
            inputDensity.Publish(new DensityObservation(systemTime, Density));
            inputPressure.Publish(obs);
            inputCorrectedPressureDataSource.Publish(new PressureObservation(obs.SystemTime, correctedPressure));
            inputLocation.Publish(geographic2DObservation);
            inputNetPressureDataSource.Publish(new PressureObservation(obs.SystemTime, netPressure));
            inputCalculationTypeDataSource.Publish(new StringObservation(systemTime, PressureToDepthMethod.ToString()));
            SurfaceGravityDataSource.Publish(new DoubleObservation(systemTime, surfaceGravity.MetresPerSecond2));
            WaterColumnGravityDataSource.Publish(new DoubleObservation(systemTime, resultantGravity.MetresPerSecond2));
            GravityEquationDataSource.Publish(new StringObservation(systemTime, GravityEquation.ToString()));
            // Publishes the stored GravityGradient even when ApplyGravityGradient is false and 0
            // was used in the calculation.
            GravityGradientDataSource.Publish(new DoubleObservation(systemTime, GravityGradient));
            return elevationObservation;
        }

        private void TimerTick(object state)
        {
            // Runs on a thread-pool thread each period. A tick that overlaps one still running
            // returns at once. hasNewData is cleared before processing, so an observation arriving
            // mid-calculation triggers the next tick.
            if (CompareExchange(ref calculationInProgress, 1, 0) == 0)
            {
                try
                {
                    // Only publish if we provide a new one...
                    if (Exchange(ref hasNewData, 0) == 1)
                    {
                        ProcessPressure(PressureObs);
                    }
                }
                catch (Exception)
                {
                    // might have had an unsupported time stamp.  stay positive, don't publish any data...
                }
                finally
                {
                    Exchange(ref calculationInProgress, 0);
                }
            }
        }

        #endregion Timer Update...

        public IEnumerable<DataSource> GetOutputDataSources()
        {
            yield return elevationDataSource;
        }

        public IEnumerable<DataSource> GetInputDataSources()
        {
            // Yields only connected inputs; a source that is null or None is skipped, so the
            // sequence may be empty.
            if (PressureDataSource != null && PressureDataSource != DataSource<PressureObservation>.None)
                yield return PressureDataSource;
            if (LocationDataSource != null && LocationDataSource != DataSource<Geographic2DObservation>.None)
                yield return LocationDataSource;
            if (AtmosphericPressureDataSource != null && AtmosphericPressureDataSource != DataSource<PressureObservation>.None)
                yield return AtmosphericPressureDataSource;
        }

        public string GetConfigData()
        {
            // Serializes the full configuration under a DepthFromPressure root element.
            return ToXElement("DepthFromPressure").ToString();
        }

        public string GetTypeName()
        {
            return typeof(DepthFromPressureCalculation).FullName;
        }

        public Geographic2DObservation GetGeoObservation(TimeSpan? systemTime = null)
        {
            // Without a time, returns the latest observation. With a time, an exact match is
            // returned as is, a time before the first or after the last entry clamps to that end,
            // and a time between two entries is linearly interpolated. An empty window yields
            // null.
            if (!systemTime.HasValue) return currentGeo;
            if (recentGeographic2DObservations.Count == 0) return null;
            // ToArray takes a snapshot, so the handler can keep enqueuing and trimming during the
            // search.
            var array = recentGeographic2DObservations.ToArray();
            var index = BinarySearch(array, 0, array.Length - 1, systemTime.Value);
            if (index >= 0) return array[index];
            // The complement recovers the insertion point. For example, times 1, 3 and 5 s with
            // key 4 s give -3, the complement is 2, and the result interpolates between entries 1
            // and 2.
            index = ~index;
            if (index == 0) return array[index];
            if (index == array.Length) return array[array.Length - 1];
            return Interpolate(array[index - 1], array[index], systemTime.Value);
        }

        public PressureObservation GetAtmosphericPressureObservation(TimeSpan? systemTime = null)
        {
            // Follows the same lookup rules as GetGeoObservation, over the atmospheric-pressure
            // window.
            if (systemTime == null) return currentAtmospheric;
            if (recentAtmosphericPressureData.Count == 0) return null;
            var array = recentAtmosphericPressureData.ToArray();
            var index = BinarySearch(array, 0, array.Length - 1, systemTime.Value);
            if (index >= 0) return array[index];
            index = ~index;
            if (index == 0) return array[index];
            if (index == array.Length) return array[array.Length - 1];
            return Interpolate(array[index - 1], array[index], systemTime.Value);
        }

        internal static Geographic2DObservation Interpolate(Geographic2DObservation start, Geographic2DObservation end,
            TimeSpan interpTime)
        {
            // timePercentage is the fraction of the way from start to end. For example, start 10
            // s, end 12 s and key 11 s give 0.5, so latitude and longitude land halfway. The two
            // coordinates are blended separately, and the CRS code and sigma values come from
            // start.
            double timePercentage =
                (interpTime.Ticks - start.SystemTime.Ticks) / ((double)end.SystemTime.Ticks - start.SystemTime.Ticks);
            var latDiff = end.Geographic2D.Lat.Subtract(start.Geographic2D.Lat);
            var lat = start.Geographic2D.Lat.Add(latDiff.Multiply(timePercentage));
            var lonDiff = end.Geographic2D.Lon.Subtract(start.Geographic2D.Lon);
            var lon = start.Geographic2D.Lon.Add(lonDiff.Multiply(timePercentage));
            return new Geographic2DObservation(interpTime, new Geographic2D(lat, lon, start.CrsCode),
                start.SigmaLatitude, start.SigmaLongitude, start.CovarianceLatLon);
        }

        internal static PressureObservation Interpolate(PressureObservation start, PressureObservation end,
            TimeSpan interpTime)
        {
            // Uses the same fraction as the position overload, applied to pressure; the sigma
            // comes from start.
            double timePercentage =
                (interpTime.Ticks - start.SystemTime.Ticks) / ((double)end.SystemTime.Ticks - start.SystemTime.Ticks);
            var diff = end.Pressure.Subtract(start.Pressure);
            var lat = start.Pressure.Add(diff.Multiply(timePercentage));
            return new PressureObservation(interpTime, new Pressure(lat), start.SigmaPressure);
        }

        private static int BinarySearch(IReadOnlyList<Geographic2DObservation> sortedArray, int first, int last,
            TimeSpan key)
        {
            // Searches between first and last inclusive over ascending SystemTime. On a miss it
            // returns -(first + 1), which equals ~first. Every miss is negative, so callers can
            // tell it from a hit and recover the insertion point with ~.
            while (first <= last)
            {
                var mid = (first + last) / 2;
                if (key > sortedArray[mid].SystemTime)
                {
                    first = mid + 1;
                }
                else if (key < sortedArray[mid].SystemTime)
                {
                    last = mid - 1;
                }
                else
                {
                    return mid;
                }
            }

            return -(first + 1);
        }

        private static int BinarySearch(IReadOnlyList<PressureObservation> sortedArray, int first, int last,
            TimeSpan key)
        {
            // Same search as the position overload, keyed on SystemTime.
            while (first <= last)
            {
                var mid = (first + last) / 2;
                if (key > sortedArray[mid].SystemTime)
                {
                    first = mid + 1;
                }
                else if (key < sortedArray[mid].SystemTime)
                {
                    last = mid - 1;
                }
                else
                {
                    return mid;
                }
            }

            return -(first + 1);
        }

        #region Data Members...

        #region Constants...

        /// <summary>
        /// Default Name, used by the constructor and when the XML has no Name element.
        /// </summary>
        private const string DepthFromPressureDataSourceId = "Depth From Pressure";

        /// <summary>
        /// Width of the position and atmospheric-pressure history. A lookup for a time older than
        /// the window clamps to the oldest entry kept.
        /// </summary>
        internal static readonly TimeSpan MaxRecentTimeSpan = TimeSpan.FromSeconds(5);

        #endregion Constants...

        internal static readonly string CalculationType = "DepthFromPressure";
        internal static readonly string CalculationTypeDisplayName = "Depth From Pressure";

        /// <summary>
        /// Default gradient that the constructor assigns to GravityGradient.
        /// </summary>
        public static double Unesco83GravityGradient = ElleVo.Common.SeaWaterCalcs.GravityGradient.FofonoffMillard;

        private ObservationObserver<Geographic2DObservation> positionObserver;

        private ObservationObserver<PressureObservation> pressureObserver;
        private ObservationObserver<PressureObservation> atmosphericPressureObserver;

        private PressureObservation currentAtmospheric;

        private ConcurrentQueue<PressureObservation> recentAtmosphericPressureData;
        private Geographic2DObservation currentGeo;

        private ConcurrentQueue<Geographic2DObservation> recentGeographic2DObservations;
        /// <summary>
        /// 0 or 1. It is set by OnPressureObservation and cleared by TimerTick with Interlocked, so
        /// each stored observation is processed at most once.
        /// </summary>
        private int hasNewData;
        /// <summary>
        /// 0 or 1; it keeps a tick from running while a previous tick is still calculating.
        /// </summary>
        private int calculationInProgress;

        /// <summary>
        /// Swapped and disposed through CompareExchange in StopTimer.
        /// </summary>
        private Timer updateTimer;
        private readonly ISoundVelocityProfileProvider svpProvider;
        private readonly DataSource<ElevationObservation> elevationDataSource;

        private DataSource inputDataSource;
        private DataSource<PressureObservation> inputPressure;
        private DataSource<PressureObservation> inputCorrectedPressureDataSource;
        private DataSource<PressureObservation> inputAtmosphericPressure;
        private DataSource<PressureObservation> inputNetPressureDataSource;
        private DataSource<Geographic2DObservation> inputLocation;
        private DataSource<DensityObservation> inputDensity;
        private DataSource<DoubleObservation> SurfaceGravityDataSource;
        private DataSource<DoubleObservation> WaterColumnGravityDataSource;
        private DataSource<DoubleObservation> GravityGradientDataSource;
        private DataSource<StringObservation> GravityEquationDataSource;
        private DataSource<StringObservation> inputCalculationTypeDataSource;

        private TimeSpan _updateInterval;
        private PressureToDepthMethod _pressureToDepthMethod;
        private IGeopotentialCtdMethod geopotentialCtdMethod;
        private SoundVelocityProfile selectedCtd;
        
        #endregion
    }
}
