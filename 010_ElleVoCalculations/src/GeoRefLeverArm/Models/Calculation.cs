/*
 * Computes the geographic position and elevation of lever-arm sensors from the position and
 * attitude of a reference rigid body. Each configured sensor gets a SensorCalculation child, and
 * the child's data source hangs under this calculation's DataSource. ApplyConfig keeps that list
 * in step with config.Sensors by matching on Id. OnLoaded starts every child on the thread pool
 * under one shared cancellation token, and Unload cancels that token. For each lever-arm
 * observation, the children call Exact, which reads the reference body's observations near the
 * same system time and rotates the offsets into Earth-centred coordinates.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Calculations.Models;
using ElleVo.Calculations.RigidBody.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using LeverArm = ElleVo.NavViewCore.Sensors.LeverArm;
using Rotation = ElleVo.Calculations.RigidBody.Models.Rotation;
using Quaternion = System.Numerics.Quaternion;

namespace ElleVo.Calculations.GeoRefLeverArm.Models
{
    internal class Calculation : ICalculation
    {
        private readonly ICalculationProvider _calculationProvider;
        private readonly Microsoft.Extensions.Logging.ILoggerFactory _loggerFactory;
        private readonly Microsoft.Extensions.Logging.ILogger _logger;
        /// <summary>
        /// Reference body looked up by ReferenceBodyDataSourceId on each ApplyConfig; it is null
        /// when no calculation with that Id implements IRigidBodyDataProvider.
        /// </summary>
        private IRigidBodyDataProvider _rigidBodyDataProvider;
        /// <summary>
        /// One entry per sensor in the applied config, kept in step by ApplyConfig and matched to
        /// config entries by Id.
        /// </summary>
        private readonly List<SensorCalculation> _sensorCalculations = new List<SensorCalculation>();
        /// <summary>
        /// Set once OnLoaded has started the children; ApplyConfig reads it to decide whether a
        /// newly added sensor is started at once.
        /// </summary>
        private bool _isRunning;
        /// <summary>
        /// Created fresh in OnLoaded and shared by every sensor task, including sensors added later
        /// while running.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="Calculation"/> class.
        /// </summary>
        /// <param name="calculationProvider">
        /// </param>
        /// <param name="config"></param>
        /// <param name="loggerFactory"></param>
        public Calculation(CalculationConfig config, ICalculationProvider calculationProvider, Microsoft.Extensions.Logging.ILoggerFactory loggerFactory)
        {
            _calculationProvider = calculationProvider;
            _loggerFactory = loggerFactory;
            _logger = loggerFactory.CreateLogger<Calculation>();
            Config = config;
            State = CalculationState.Invalid;
            DataSource = DataSourceFactory.Create(this);
            TextItem = null;
            ViewModelFactory = new CalculationViewModelFactory(this);

            ApplyConfig(config);
        }

        internal static readonly string CalculationType = "GeoReferenceLeverArm";

        internal static readonly string CalculationTypeDisplayName = "Geo-Reference Lever Arm";

        internal static readonly string CalculationDescription = "Calculates the georeferenced position for lever arm observations.";

        #region ICalculation Interface

        /// <summary>
        /// The attributes Version 1, Type and Id are added to the element the config writes, so a
        /// reader can tell which calculation type a saved element belongs to.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var element = Config.ToXElement(name);
            element.Add(new XAttribute("Version", 1),
                new XAttribute("Type", CalculationType),
                new XAttribute("Id", Id));
            return element;
        }
        /// <summary>
        /// Only loads the element into Config; the sensor list and reference body stay unchanged
        /// until ApplyConfig runs.
        /// </summary>
        public void FromXElement(XElement element)
        {
            Config.FromXElement(element);
        }
        public void ApplyConfig(XElement element)
        {
            Config.FromXElement(element);
            ApplyConfig(Config);
        }

        public event EventHandler? ConfigChanged;
        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }
        public void Load()
        {
            // Intentionally empty
        }
        /// <summary>
        /// Re-applies the config first so that the sensor list and reference body match Config
        /// before any task starts.
        /// </summary>
        public void OnLoaded()
        {
            ApplyConfig(Config);

            _cancellationTokenSource = new CancellationTokenSource();
            foreach (var sensorCalculation in _sensorCalculations)
            {
                // Each child is started as its own thread-pool task, and the token is passed both
                // to StartAsync and to Task.Run.
                Task.Run(() => sensorCalculation.StartAsync(_cancellationTokenSource.Token), _cancellationTokenSource.Token);
            }
            _isRunning = true;
        }
        public void Unload()
        {
            _cancellationTokenSource?.Cancel();
        }
        public void OnUnloaded()
        {
            // Do nothing
        }
        #endregion

        #region IUniqueName Interface
        public Guid Id => Config.Id;
        public string Name => Config.Name;
        public string Description => string.Empty;

        public System.Windows.Media.Color Color { get; set; }

        public DataSource DataSource { get; }
        public TextItem TextItem { get; }
        public ICalculationViewModelFactory ViewModelFactory { get; private set; }
        public CalculationConfig Config { get; private set; }
        public CalculationState State { get; private set; }
        internal ICalculationProvider CalculationProvider => _calculationProvider;

        #endregion

        /// <summary>
        /// The new config is applied before it is stored, and listeners are notified last, so
        /// handlers of ConfigChanged see the updated sensors.
        /// </summary>
        internal void UpdateConfig(CalculationConfig config)
        {
            ApplyConfig(config);
            Config = config;
            NotifyConfigChanged();
        }

        private void ApplyConfig(CalculationConfig config)
        {
            // Apply reference body
            _rigidBodyDataProvider = _calculationProvider.Calculations.OfType<IRigidBodyDataProvider>()
                .FirstOrDefault(i => i.Id == config.ReferenceBodyDataSourceId);

            // Apply sensors
            foreach (var (calc, sensorConfig) in _sensorCalculations.FullOuterJoin(config.Sensors, (calc, calcConfig) => calc.Id == calcConfig.Id).ToList())
            {
                if (calc == null)
                {
                    // add new calculation
                    var newItem = new SensorCalculation(sensorConfig, this, _logger);
                    // A sensor added while running is started right away under the shared
                    // token, so Unload stops it together with the others.
                    if (_isRunning)
                    {
                        Task.Run(() => newItem.StartAsync(_cancellationTokenSource.Token), _cancellationTokenSource.Token);
                    }
                    _sensorCalculations.Add(newItem);
                    DataSource.AddChild(newItem.DataSource);
                }
                else if (sensorConfig == null)
                {
                    // remove old calculation
                    _sensorCalculations.Remove(calc);
                    DataSource.RemoveChild(calc.DataSource);
                    // The child is taken out of the list and the data source tree before it is
                    // disposed.
                    calc.Dispose();
                }
                else
                {
                    // update sensor config
                    try
                    {
                        // A failure is logged and the loop carries on, so one bad sensor config
                        // does not stop the other sensors from being added, removed or updated.
                        calc.UpdateConfig(sensorConfig);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Failed to update lever arm sensor calculation {Name}", calc.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the sensor's position and height for one observation. It reads the reference
        /// body's position, elevation, heading and pitch/roll at the observation's SystemTime,
        /// limited by maxAge, which SensorCalculation passes as 5 seconds.
        /// </summary>
        internal (Geographic2D, Vertical1D) Exact(LeverArmObservation leverArmObs, LeverArm leverArm, Rotation rotation, TimeSpan maxAge)
        {
            var rbPositionObs = _rigidBodyDataProvider.GetGeographic2DObservation(leverArmObs.SystemTime, maxAge);
            var rbElevationObs = _rigidBodyDataProvider.GetElevationObservation(leverArmObs.SystemTime, maxAge);
            var rbHeadingObs = _rigidBodyDataProvider.GetHeadingObservation(leverArmObs.SystemTime, maxAge);
            var rbRollObs = _rigidBodyDataProvider.GetPitchRollObservation(leverArmObs.SystemTime, maxAge);

            // Calculate geocentric position of the platform
            var position = new Geographic3D(rbPositionObs.Latitude, rbPositionObs.Longitude, rbElevationObs.Elevation);
            // Platform position is turned into Earth-centred X, Y and Z metres, so that the
            // rotated offsets can be added to it component by component.
            var platformGeocentric = ElleVo.Geodetics.Geodesy.Instance.Working.ToGeocentric(position);

            // Convert local system at the point of the platform to global (earth based)
            var yawQuat = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, (float)(Math.PI / 2 + rbPositionObs.Longitude.Radians));
            // This maps local east/north/up axes onto Earth-centred axes: first a rotation about X
            // by 90° minus latitude, then a rotation about Z by 90° plus longitude. Example at
            // latitude 0 and longitude 0: up (0,0,1) goes to (0,-1,0) and then to (1,0,0), east
            // goes to (0,1,0), and north goes to (0,0,1).
            var verticalQuat = Quaternion.Concatenate(Quaternion.CreateFromAxisAngle(Vector3.UnitX, (float)(Math.PI / 2 - rbPositionObs.Latitude.Radians)), yawQuat);
            var pitchQuat = Quaternion.CreateFromAxisAngle(Vector3.UnitX, (float)rbRollObs.Pitch.Radians);
            var rollQuat = Quaternion.CreateFromAxisAngle(Vector3.UnitY, (float)rbRollObs.Roll.Radians);
            // The heading is negated, so a larger heading turns clockwise when seen from above.
            // Example at heading 90°: body (0,1,0) becomes (1,0,0), which points east.
            var headingQuat = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, -(float)rbHeadingObs.Heading.Radians);
            // Concatenate applies its first argument first, so roll about Y comes before pitch
            // about X.
            var boatQuat = Quaternion.Concatenate(rollQuat, pitchQuat);
            // The body-frame lever arm is rotated by attitude and then by heading into local
            // east/north/up, without the sensor rotation.
            var enuCentre = Vector3.Transform(Vector3.Transform(leverArm.SensorToBodyLeverArmVector3, boatQuat), headingQuat);
            // The observed offset is rotated from sensor to body, then by attitude and heading,
            // then added to the rotated lever arm, and finally the sum is turned into
            // Earth-centred axes. The components are single precision.
            var enu = Vector3.Transform(Vector3.Transform(Vector3.Transform(Vector3.Transform(new Vector3((float)leverArmObs.X.Metres, (float)leverArmObs.Y.Metres, (float)leverArmObs.Z.Metres), rotation.SensorToBodyQuaternion), boatQuat), headingQuat) + enuCentre, verticalQuat);

            // apply the body to geocentric transform from geocentric to the point at the sensor
            var x = platformGeocentric.X.Metres + enu.X;
            var y = platformGeocentric.Y.Metres + enu.Y;
            var z = platformGeocentric.Z.Metres + enu.Z;

            // Convert Geocentric object back to geographic to obtain elevation
            var srcGeocentric = (Geocentric)ElleVo.Geodetics.Geodesy.Instance.Working.SourceGeographic2DCrs.SourceGeocentricCrsDefinition.ToCoordinate(x, y, z);
            var geog3D = ElleVo.Geodetics.Geodesy.Instance.Working.SourceGeographic2DCrs.GeographicFromGeocentric(srcGeocentric);

            // Make the CRS explicit with Geographic2D and Vertical1D
            var sensorGeographic2D = new Geographic2D(geog3D.Lat, geog3D.Lon, ElleVo.Geodetics.Geodesy.Instance.Working.Geog2DCrsCode);
            var sensorVertical1D = new Vertical1D(geog3D.Elevation, ElleVo.Geodetics.Geodesy.Instance.VerticalCrs.CrsCode);
            return (sensorGeographic2D, sensorVertical1D);
        }
    }
}
