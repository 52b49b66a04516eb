/*
 * Positions USBL beacons from USBL observations. Each observation that arrives while the
 * calculation is enabled is queued, then handled one at a time on the hosted service's background
 * loop. Handling looks up the beacon in the beacon database and samples the reference body's
 * position, heading and elevation at the observation time. It moves that sample through the
 * configured mounting offset to get the transceiver position, then applies the observed X/Y/Z to
 * get the beacon. The transceiver fix goes out on this calculation's own Transceiver child data
 * sources, the beacon fix goes to the beacon's sensor, and NewCalculationResult subscribers
 * receive both, while ApplyConfig rebinds the reference provider and the observer's data source
 * from Config.
 */
using ElleVo.Acoustics;
using ElleVo.Acoustics.Interfaces;
using ElleVo.Acoustics.Models;
using ElleVo.Calculations.RigidBody.Models;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Services;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using ElleVo.Calculations.Models;
using ElleVo.Geodetics.Extensions;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;
using Caliburn.Micro;
using Screen = Caliburn.Micro.Screen;
using Area = ElleVo.Common.Units.Area;

namespace ElleVo.Calculations.Usbl.Models
{
    /// <summary>
    /// This calculation computes target positions given a USBL observation.  Results are published on the Calculation DataSource.
    /// </summary>
    class UsblCalculation : QueuedHostedService, ICalculation, IFullContextDataSource, IResultantObservationDataSource, IRawObservationDataSource
    {
        /// <summary>
        /// ToXElement writes this string as the Type attribute, and UsblCalculationFactory only
        /// rebuilds a calculation from XML whose Type attribute equals it.
        /// </summary>
        internal static readonly string CalculationType = "UsblCalculation";

        /// <summary>
        /// The factory exposes this as its TypeName.
        /// </summary>
        internal static readonly string CalculationTypeDisplayName = "USBL";

        internal static readonly string CalculationDescription = "Calculates the position of USBL beacons given a reference body position " +
                                                                 "and USBL observations.";

        #region Private Members

        /// <summary> Beacon database used to look up USBL sensors </summary>
        private readonly IBeaconService beaconService;

        // data sources for the Geo2D and Elevation inputs from other sensors.
        private readonly Geographic2DDataSource transceiverGeo2DDataSource;
        private readonly DataSource<ElevationObservation> transceiverElevationDataSource;
        
        // observer for USBL observations.
        private readonly ObservationObserverEx<UsblObservation> usblObservationObserver;

        /// <summary> The calculation that provides the reference body (eg the vessel) position. </summary>
        private IRigidBodyDataProvider rigidBodyCalculation;

        private ILogger<UsblCalculation> logger;

        #endregion

        #region Construction

        /// <summary>
        /// Builds the data source tree (the root, a Transceiver child, and its Geo2D and elevation
        /// outputs) before anything can publish into it. The observer must exist before the final
        /// ApplyConfig call, because that call assigns its DataSource.
        /// </summary>
        public UsblCalculation(UsblCalculationConfig config, IBeaconService beaconService, ICalculationProvider calculationProvider, ILogger<UsblCalculation> logger) : base(new BackgroundTaskQueue())
        {
            Config = config;
            this.beaconService = beaconService;
            CalculationProvider = calculationProvider;
            this.logger = logger;

            DataSource = DataSourceFactory.Create(this);
            var transceiver = DataSource.AddChild("Transceiver", "Transceiver");
            // The lambda reads Geodesy.Instance.Working each time it is evaluated, so the Geo2D
            // source follows the working geodesy in force at that moment rather than the one at
            // construction.
            transceiverGeo2DDataSource = Geographic2DDataSource.Create(transceiver.Id, "Geo2D", () => Geodesy.Instance.Working);
            transceiver.AddChild(transceiverGeo2DDataSource);
            transceiverElevationDataSource = transceiver.AddChild<ElevationObservation>("TransceiverElevation", "Transceiver Elevation");
            
            // Observations from whatever data source ApplyConfig binds are handed to
            // OnUsblObservation.
            usblObservationObserver = new ObservationObserverEx<UsblObservation>(OnUsblObservation);
            
            TextItem = null;
            ViewModelFactory = new UsblCalculationViewModelFactory(this);
            ApplyConfig(Config);
        }
        #endregion

        internal ICalculationProvider CalculationProvider { get; }

        public UsblCalculationConfig Config { get; set; }
        public Guid Id => Config.Id;
        public string Name => Config.Name;
        public string Description => Config.Description;

        public DataSource DataSource { get; }
        public Color Color { get; set; }
        public TextItem TextItem { get; }

        public ICalculationViewModelFactory ViewModelFactory { get; }

        public event EventHandler ConfigChanged;

        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<EventArgs<UsblCalculationResult>> NewCalculationResult;

        public XElement ToXElement(XName name)
        {
            var result = Config.ToXElement(name);

            // The factory checks this Type attribute when it recreates a calculation from saved
            // XML.
            result.Add(new XAttribute("Type", CalculationType));
            
            return result;
        }

        /// <summary>
        /// Parses a full configuration and applies it through UpdateConfig. A missing Id gets a
        /// fresh Guid from ParseId. Config is only replaced if parsing and rebinding both succeed;
        /// any exception is logged and the current Config stays.
        /// </summary>
        public void ApplyConfig(XElement element)
        {
            try
            {
                var newConfig = new UsblCalculationConfig(UsblCalculationConfig.ParseId(element));
                newConfig.FromXElement(element);
                UpdateConfig(newConfig);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to apply USBL calculation {Name} configuration", Name);
            }
        }

        public void UpdateConfig(UsblCalculationConfig config)
        {
            // Rebinding runs first, so an exception here leaves Config unchanged and raises no
            // ConfigChanged.
            ApplyConfig(config);

            Config = config;

            NotifyConfigChanged();
        }


        /// <summary>
        /// Resolves the two config Ids into live objects: the rigid body provider that supplies
        /// reference position, heading and elevation, and the USBL observation data source that
        /// feeds the observer. Both lookups run on every config change, so the bindings always
        /// follow the latest config.
        /// </summary>
        private void ApplyConfig(UsblCalculationConfig config)
        {
            // get the rigid body provider.
            rigidBodyCalculation = CalculationProvider.FindRigidBodyDataProvider(config.ReferenceSourceId);
            
            usblObservationObserver.DataSource = RealTimeObservationService.FindDataSource<UsblObservation>(config.UsblDataSourceId);   
        }

        public void Load()
        {

        }

        /// <summary>
        /// This is async void, so the try/catch is the only place a failure from rebinding or from
        /// starting the background loop is seen; it is logged, not thrown. ApplyConfig runs again
        /// so the lookups use the providers and data sources available at load time.
        /// </summary>
        public async void OnLoaded()
        {
            try
            {
                ApplyConfig(Config);
                await this.StartAsync(CancellationToken.None);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Error loading USBL calculation {Name}", Name);
            }
        }

        /// <summary>
        /// Also async void with failures logged. The observer is disposed first, and then the
        /// background loop is stopped.
        /// </summary>
        public async void Unload()
        {
            try
            {
                usblObservationObserver.Dispose();
                await this.StopAsync(CancellationToken.None);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Error unloading USBL calculation {Name}", Name);
            }
        }

        public void OnUnloaded()
        {
            this.Dispose();
        }

        // calculate the beacon position given the usbl measurement and the recent reference position.
        private void OnUsblObservation(object sender, UsblObservation observation)
        {
            // Enabled is checked when an observation arrives, on the caller's thread. An item
            // queued just before Enabled is cleared is still calculated, because
            // DoUsblCalculationAsync does not check the flag again.
            if (!Config.Enabled)
            {
                return;
            }
            
            // Work is only queued here; ExecuteAsync runs it later on the background loop, so the
            // observer's caller does not wait for the geodetic calculation.
            TaskQueue.QueueBackgroundWorkItem(async token =>
                                              {
                                                  await DoUsblCalculationAsync(observation);
                                              });
        }


        /// <summary>
        /// Dequeues and awaits one item at a time, so two observations never calculate concurrently
        /// and results are published in queue order.
        /// </summary>
        protected override async Task ExecuteAsync(CancellationToken cancellationToken)
        {
            logger.LogInformation("USBL Calculation {Name} is starting.", Config.Name);

            while (!cancellationToken.IsCancellationRequested)
            {
                var workItem =
                    await TaskQueue.DequeueAsync(cancellationToken);

                // Catching per item means one failing calculation does not end the loop.
                try
                {
                    await workItem(cancellationToken);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Error occurred executing workItem.");
                }
            }

            logger.LogInformation( "USBL Calculation {Name} is stopping.", Config.Name );
        }

        /// <summary>
        /// Every path returns an already-completed task, so the work runs synchronously inside the
        /// queue item. Each early return drops the observation after a warning and publishes
        /// nothing. Any exception, including one from a null rigidBodyCalculation, is logged by the
        /// final catch. Anything published before the throw stays published.
        /// </summary>
        private Task DoUsblCalculationAsync(UsblObservation observation)
        {
            try
            {
                // find our sensor
                var sensor = beaconService.Beacons.Where(i => i.HasUsblSensor && (i.UsblSensor.Code == observation.Code || i.UsblSensor.Alias == observation.Code)).Select(i => i.UsblSensor).FirstOrDefault();

                // The sensor is matched when either its Code or its Alias equals observation.Code.
                // If several beacons match, the first in the database's enumeration order is used.
                if (sensor == null)
                {
                    logger.LogWarning("USBL calculation {Name} failed, Beacon {Code} does not exist in the beacon database", Name, observation.Code);
                    return Task.CompletedTask;
                }

                // get the most current reference position.
                var referenceGeo2DObservation = rigidBodyCalculation.GetGeographic2DObservation(observation.SystemTime);
                // Reference samples are requested at the observation's SystemTime, not at the
                // latest available time. Position is the one mandatory reference input: without it
                // nothing can be placed.
                if (referenceGeo2DObservation == null || referenceGeo2DObservation.Geographic2D.IsInvalid)
                {
                    logger.LogWarning("USBL calculation {Name}  failed, reference position is invalid", Name);
                    return Task.CompletedTask;
                }

                var referenceHeadingObservation = rigidBodyCalculation.GetHeadingObservation(observation.SystemTime);

                if (referenceHeadingObservation == null || referenceHeadingObservation.Heading.IsInvalid)
                {
                    // Without a heading, a nonzero mounting offset cannot be rotated into the
                    // world frame, so the fix is dropped. With a zero X/Y offset the heading has
                    // no effect on the lever arm, and unless the fix is vessel-relative an empty
                    // heading is used instead.
                    if (!Config.Offset.X.IsEmpty || !Config.Offset.Y.IsEmpty || observation.UsblReference == UsblReference.Relative)
                    {
                        logger.LogWarning("USBL calculation {Name} failed, reference heading is invalid", Name);
                        return Task.CompletedTask;
                    }
                    // The substitute heading takes the reference position's timestamp and
                    // Angle.Empty for both angle arguments.
                    referenceHeadingObservation = new HeadingObservation( referenceGeo2DObservation.SystemTime , Angle.Empty, Angle.Empty);
                }

                // most current reference elevation.
                var referenceElevationObservation = rigidBodyCalculation.GetElevationObservation(observation.SystemTime);
                // Missing or invalid elevation does not drop the fix; the calculation continues
                // with an Empty elevation and sigma in its place.
                if (referenceElevationObservation == null || referenceElevationObservation.Elevation.IsInvalid)
                {
                    referenceElevationObservation = new ElevationObservation( referenceGeo2DObservation.SystemTime , Length.Empty, Length.Empty);
                }

                // Pitch and roll are fixed at zero with zero uncertainty on every fix, so the
                // lever arm is applied as if the reference body were level.
                var referencePitchRollObservation = new PitchRollObservation( referenceGeo2DObservation.SystemTime , Angle.FromDegrees(0), Angle.FromDegrees(0), Angle.FromDegrees(0), Angle.FromDegrees(0));

                // create a BodyState.
                var body = new BodyState();
                // BodyState gathers the four reference observations as the input to the lever-arm
                // step that yields the hydrophone state.
                body.SetGeographic2DObservation(referenceGeo2DObservation);
                body.SetHeadingObservation(referenceHeadingObservation);
                body.SetElevationObservation(referenceElevationObservation);
                body.SetPitchRollObservation(referencePitchRollObservation);

                // Offset and sigma come straight from config. A zero X/Y offset is what lets the
                // missing-heading path above continue.
                var offset = new LeverArm{Offset=Config.Offset, SigmaOffset=Config.SigmaOffset};


                // calculate the position of the hydrophone relative to the reference.
                BodyState hydrophone = LeverArmCalc.CalculateLeverArm(body, offset, true);
                
                // A null or invalid hydrophone result stops the fix before any transceiver or
                // beacon observation is published.
                if (hydrophone == null || hydrophone.Geographic2D.IsInvalid)
                {
                    logger.LogWarning("USBL calculation {Name} translation to hydrophone failed", Name);
                    return Task.CompletedTask;
                }

                // calculate the beacon position relative to the hydrophone.
                var result = new Engineering3D();
                // covXY stays Invalid on the GridNorth path and is set only in the other branch,
                // so GridNorth beacon fixes carry no XY covariance.
                var covXY = Area.Invalid;
                Geographic2D beaconGeographic2D;
                Length beaconElevation;


                // GridNorth: X/Y are already grid east/north metres and are added directly to the
                // projected hydrophone position. Z is subtracted, so a positive Z puts the beacon
                // below the transceiver.
                if (observation.UsblReference == UsblReference.GridNorth)
                {
                    // convert hydrophone position to a NED (meters) coordinate.
                    var easting = hydrophone.Projected2D;
                    // Offsets are added in metres to the projected hydrophone position, and the
                    // result is converted back to geographic. Example: a hydrophone at Easting
                    // 500000, Northing 6000000 with X 12 and Y −5 gives 500012, 5999995.
                    easting.Northing += observation.YValue;
                    easting.Easting += observation.XValue;
                    beaconGeographic2D = easting.ToGeographic2D();
                    beaconElevation = hydrophone.Elevation - observation.ZValue;

                    // add uncertainty to beacon
                    result.X = (hydrophone.Position3DSigma.X.Squared() + observation.AccuracyX.Squared()).SquareRoot();
                    result.Y = (hydrophone.Position3DSigma.Y.Squared() + observation.AccuracyY.Squared()).SquareRoot();
                    result.Z = (hydrophone.Position3DSigma.Z.Squared() + observation.AccuracyZ.Squared()).SquareRoot();
                }
                else // Relative
                {
                    // convert hydrophone position to a NE (meters) coordinate.
                    var distanceSquared = observation.XValue.Squared() + observation.YValue.Squared();
                    // Horizontal range from the X/Y components. Example: X 3 m and Y 4 m give 5 m.
                    var distance = distanceSquared.SquareRoot();

                    // Angle.Bearing turns the X/Y components into a direction; with distance this
                    // gives the range-and-bearing form used by the Direct call below.
                    var bearing = Angle.Bearing(observation.XValue, observation.YValue);

                    // For Relative fixes the bearing is measured from the vessel's bow, so heading
                    // is added and the result is wrapped to 0..360. Other non-GridNorth references
                    // use the bearing unchanged.
                    if (observation.UsblReference == UsblReference.Relative)
                    {
                        // Compute a bearing from the hydrophone to the sensor.
                        bearing = bearing.Add(referenceHeadingObservation.Heading);
                        // Example: an observed bearing of 300° on a heading of 90° adds to 390°
                        // and wraps to 30°.
                        bearing = bearing.NormalizePositive();
                    }
                    // The beacon is placed by a direct geodesic from the hydrophone along distance
                    // and bearing on the working geodesy, not by the flat projected offset of the
                    // GridNorth branch.
                    beaconGeographic2D = Geodesy.Instance.Working.Direct(hydrophone.Geographic2D, distance, bearing);
                    beaconElevation = hydrophone.Elevation - observation.ZValue;

                    // add Z offset and hydrophone uncertainty.
                    var beaconLeverArm = new LeverArm
                                         {
                                             Offset = new Engineering3D( observation.XValue , observation.YValue , observation.ZValue.Inverse()),
                                             SigmaOffset = new Engineering3D( observation.AccuracyX , observation.AccuracyY , observation.AccuracyZ)
                                         };

                    // This second lever arm is used only for its uncertainty: result and covXY
                    // come from it, while the beacon position still comes from Direct above. Z is
                    // negated to match beaconElevation, which subtracts ZValue.
                    BodyState beacon = LeverArmCalc.CalculateLeverArm(hydrophone, beaconLeverArm,true);
                    result = beacon.Position3DSigma;
                    covXY = beacon.CovarianceXY;
                }

                // Transceiver outputs are stamped with the USBL observation time, not the
                // reference sample time, so they line up with the beacon fix.
                var hydrophoneGeographic2DObservation = new Geographic2DObservation(observation.SystemTime, hydrophone.Geographic2D, hydrophone.SigmaLatitude, hydrophone.SigmaLongitude, hydrophone.CovarianceXY);
                var hydrophoneElevationObservation = new ElevationObservation(observation.SystemTime, hydrophone.Elevation, hydrophone.SigmaElevation);

                // The transceiver fix goes to this calculation's own data sources, and the beacon
                // fix goes to the sensor below. Both transceiver observations are published before
                // any beacon observation.
                transceiverGeo2DDataSource.Publish(hydrophoneGeographic2DObservation);
                transceiverElevationDataSource.Publish(hydrophoneElevationObservation);

                // The beacon position is rebuilt into a new Geographic2D from its latitude,
                // longitude and CRS code. Sigmas are passed Y then X, the same order the
                // hydrophone call uses for latitude sigma then longitude sigma, so north
                // uncertainty goes with latitude.
                var beaconGeographic2DObservation = new Geographic2DObservation( observation.SystemTime , new Geographic2D( beaconGeographic2D.Lat , beaconGeographic2D.Lon , beaconGeographic2D.CrsCode ), result.Y, result.X , covXY);
                var beaconElevationObservation = new ElevationObservation( observation.SystemTime , beaconElevation , result.Z );

                // update
                sensor.Publish(beaconElevationObservation);
                // Elevation reaches the sensor before position. NewCalculationResult subscribers
                // are told only after both are published, and they run on the background loop's
                // thread.
                sensor.Publish(beaconGeographic2DObservation);


                // notify
                NewCalculationResult?.Invoke(this, new UsblCalculationResult(sensor)
                {
                    UsblObservation = observation,
                    BeaconGeographic2DObservation = beaconGeographic2DObservation,
                    BeaconElevationObservation = beaconElevationObservation,
                    HydrophoneGeographic2DObservation = hydrophoneGeographic2DObservation, 
                    HydrophoneElevationObservation = hydrophoneElevationObservation

                });
            }
            catch (Exception e)
            {
                logger.LogError(e, "USBL calculation {Name}", Name);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Serialises the configuration, with its Type attribute, under an element named
        /// UsblCalculation.
        /// </summary>
        public string GetConfigData()
        {
            return ToXElement("UsblCalculation").ToString();
        }

        public string GetTypeName()
        {
            return typeof(UsblCalculation).FullName;
        }

        /// <summary>
        /// Only the transceiver position and elevation are listed as outputs; beacon fixes go to
        /// the beacon sensors instead.
        /// </summary>
        public IEnumerable<DataSource> GetOutputDataSources()
        {
            yield return transceiverGeo2DDataSource;
            yield return transceiverElevationDataSource;
        }

        /// <summary>
        /// Both members are read when the sequence is enumerated, so the list follows whatever the
        /// latest ApplyConfig bound: first the USBL data source, then every output of the current
        /// reference provider.
        /// </summary>
        public IEnumerable<DataSource> GetInputDataSources()
        {
            if (usblObservationObserver != null)
                yield return usblObservationObserver.DataSource;

            if (rigidBodyCalculation != null)
            {
                foreach (var dataSource in rigidBodyCalculation.GetOutputDataSources())
                {
                    yield return dataSource;
                }
            }
        }
    }
}
