/*
 * Runs a background loop that regularly samples the reference body's position and heading from an
 * interpolating observer and keeps the latest result as a BodyData snapshot, which
 * CalculatePosition uses to turn a sensor lever arm into a grid position. Each config update
 * points the observer at the configured body data source and matches the owned
 * MagneticFieldSensorCalculation list against the config's sensors by Id. It then rebuilds a list
 * of distinct telvalor controls, and the control operations send their commands to those controls
 * one after another. Starting a capture starts this service and its sensors; ending it stops them.
 * Saving writes a heat map per sensor into a folder built from the calculation name and line
 * number.
 */
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Services;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Sensors;
using LeverArm = ElleVo.NavViewCore.Sensors.LeverArm;
using Quaternion = System.Numerics.Quaternion;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.ConnectionService.MagneticFieldConnection.Models
{
    internal class MagneticFieldCalculation : BackgroundService, IMagneticFieldCalculation
    {
        private readonly ILoggerFactory _loggerFactory;
        private readonly ILogger _logger;
        /// <summary>
        /// Built with a five-second TimeSpan; ApplyConfig reassigns its DataSource on every config
        /// update.
        /// </summary>
        private readonly InterpolatedBodyStateObserver _bodyStateObserver;
        /// <summary>
        /// Owned here: entries are created from config and disposed when their config entry
        /// disappears.
        /// </summary>
        private readonly List<MagneticFieldSensorCalculation> _sensorCalculations = [];
        /// <summary>
        /// Replaced on every pass of ExecuteAsync; it stays null until a pass finds both a position
        /// and a heading, and it goes back to null when either is missing.
        /// </summary>
        private BodyData? _bodyData;
        /// <summary>
        /// One entry per distinct control Id found among the sensors, rebuilt on each ApplyConfig.
        /// </summary>
        private readonly List<ITelvalorControl> _telvalorControlItems = [];
        /// <summary>
        /// Created by StartAsync and cancelled by StopAsync.
        /// </summary>
        private CancellationTokenSource? _cancellationTokenSource;
        /// <summary>
        /// Set together with _lineTag by StartCaptureAsync, reset to empty by ClearCaptureAsync,
        /// and read by SaveCaptureAsync to name the folder and files.
        /// </summary>
        private string? _lineNumber;
        private string? _lineTag;

        public MagneticFieldCalculation(MagneticFieldCalculationConfig config, ILoggerFactory loggerFactory)
        {
            _loggerFactory = loggerFactory;
            _logger = loggerFactory.CreateLogger<MagneticFieldCalculation>();
            // Must exist before UpdateConfig, because ApplyConfig assigns the observer's
            // DataSource.
            _bodyStateObserver = new InterpolatedBodyStateObserver(TimeSpan.FromSeconds(5));
            UpdateConfig(config);
        }

        public override void Dispose()
        {
            _bodyStateObserver.Dispose();
            // The observer is disposed before the base service.
            base.Dispose();
        }

        #region Implementation of INamed2
        public MagneticFieldCalculationConfig Config { get; private set; }

        /// <summary>
        /// Gets the unique Identifier.
        /// </summary>
        public Guid Id => Config.Id;

        /// <summary>
        /// Gets the name of this object.
        /// </summary>
        public string Name => Config.Name;

        /// <summary>
        /// Gets the description of this object.
        /// </summary>
        public string? Description => Config.Description;

        /// <summary>
        /// Exposes the live list, so callers see sensors added or removed by later config updates.
        /// </summary>
        public IEnumerable<IMagneticFieldSensor> Sensors => _sensorCalculations;

        /// <summary>
        /// Controls which capture commands are allowed and whether a newly configured sensor is
        /// started at once.
        /// </summary>
        public bool IsRunning { get; private set; }

        public MagneticFieldConnectionState GetState(Dictionary<Guid, long> previousVersions)
        {
            var state = new MagneticFieldConnectionState();
            foreach (var sensor in _sensorCalculations)
            {
                // Both a null dictionary and a missing Id fall back to version 0.
                long previousVersion = previousVersions?.GetValueOrDefault(sensor.Id) ?? 0;
                var sensorState = sensor.GetState(previousVersion);
                // Sensors that return null add nothing to the combined state.
                if (sensorState != null)
                {
                    state.AddSensorState(sensorState);
                }
            }

            return state;
        }

        /// <inheritdoc />
        public void UpdateConfig(MagneticFieldCalculationConfig config)
        {
            // apply the config
            this.ApplyConfig(config);

            // update the config
            Config = config;
        }

        /// <summary>
        /// Changes the config in place: besides reconciling sensors, it sets the passed config's
        /// IsTelvalor flag.
        /// </summary>
        private void ApplyConfig(MagneticFieldCalculationConfig config)
        {
            // Re-subscribe to body data sources
            _bodyStateObserver.DataSource = RealTimeObservationService.FindBodyStateDataSource(config.ReferenceBodyDataSourceId);

            // Determine which sensors listed in the config are new, updated, or need to be removed
            var zipped = _sensorCalculations.FullOuterJoin(config.Sensors,
                (calc, calcConfig) => calc.Id == calcConfig.Id).ToList();
            // Pairs come from a full outer join on Id. For example, running sensors A and B with a
            // config listing B and C give B updated, C created and A removed.
            foreach (var (calc, calcConfig) in zipped)
            {
                // The configuration for this sensor is new, so create it.
                if (calc == null)
                {
                    var newItem = new MagneticFieldSensorCalculation(calcConfig!, this, _logger);
                    if (IsRunning)
                    {
                        // When already running, the new sensor is started in the background with
                        // CancellationToken.None and is not awaited.
                        _ = Task.Run(() => newItem.StartAsync(CancellationToken.None));
                    }

                    _sensorCalculations.Add(newItem);
                }
                // The configuration was removed, so remove the calculation.
                else if (calcConfig == null)
                {
                    // zipped was materialized with ToList, so removing from _sensorCalculations
                    // here does not disturb the loop.
                    _sensorCalculations.Remove(calc);
                    calc.Dispose();
                }
                // The configuration has been updated, so apply the new config.
                else
                {
                    try
                    {
                        // A failure is logged, and the remaining sensors are still processed.
                        calc.UpdateConfig(calcConfig);
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e, $"Failed to update magnetic field sensor calculation {{Name}}", calc.Name);
                    }
                }
            }

            // Make a list of unique telvalor controls
            _telvalorControlItems.Clear();
            // The first control seen for each Id is kept; sensors sharing controls X, X and Y give
            // two entries.
            _telvalorControlItems.AddRange(_sensorCalculations
                .Select(sensor => sensor.TelvalorControl)
                .Where(telvalor => telvalor != null)
                .GroupBy(telvalor => telvalor!.Id)
                .Select(group => group.First())!);

            // Update the config to indicate if TELVALOR is enabled
            config.IsTelvalor = _telvalorControlItems.Any();
        }

        // Constructor for testing
        public MagneticFieldCalculation(ILogger logger)
        {
            // Only the logger is set; every other field keeps its default.
            _logger = logger;
        }

        // For testing
        internal Projected2D CalculatePosition(TimeSpan systemTime, LeverArm leverArm, TimeSpan maxAge)
        {
            // With no snapshot yet, or a stale one, the result is Projected2D.Invalid.
            return _bodyData?.CalculateLeverArmPosition(systemTime, leverArm, maxAge) ?? Projected2D.Invalid;
        }

        public override Task StartAsync(CancellationToken cancellationToken)
        {
            // A second start while running does nothing.
            if (IsRunning)
                return Task.CompletedTask;

            _cancellationTokenSource = new CancellationTokenSource();

            // Start all sensor calculations
            foreach (var sensorCalculation in _sensorCalculations)
            {
                // Each sensor is started on the thread pool with the caller's token; the starts
                // are not awaited.
                _ = Task.Run(() => sensorCalculation.StartAsync(cancellationToken), cancellationToken);
            }

            IsRunning = true;
            // The base StartAsync launches ExecuteAsync.
            return base.StartAsync(cancellationToken);
        }

        public override Task StopAsync(CancellationToken cancellationToken)
        {
            // Does nothing if StartAsync was never called.
            _cancellationTokenSource?.Cancel();
            IsRunning = false;

            foreach (var sensorCalculation in _sensorCalculations)
            {
                // Sensor stops are dispatched without waiting; the returned base task waits for
                // ExecuteAsync to end.
                _ = Task.Run(() => sensorCalculation.StopAsync(cancellationToken), cancellationToken);
            }

            return base.StopAsync(cancellationToken);
        }

        /// <summary>
        /// A 3D version of the lever-arm placement: it rotates the arm by roll, pitch and heading,
        /// then from the local frame into the geocentric frame, adds it to the body's geocentric
        /// origin and converts the result back to grid.
        /// </summary>
        private Projected2D Exact(TimeSpan systemTime, LeverArm leverArm, TimeSpan maxAge)
        {
            var geo = _bodyStateObserver.GetGeographic2DObservation(systemTime, maxAge);
            var elevation = _bodyStateObserver.GetElevationObservation(systemTime, maxAge);
            var heading = _bodyStateObserver.GetHeadingObservation(systemTime, maxAge);
            var pitchRoll = _bodyStateObserver.GetPitchRollObservation(systemTime, maxAge);

            // Derive the body origin's geocentric coordinates using the geographic coordinate and elevation.
            var originGeo = new Geographic3D(geo.Latitude, geo.Longitude, elevation.Elevation);
            var originGeoc = Geodesy.Instance.Working.ToGeocentric(originGeo);

            // Create the rotation from the local frame into the geocentric frame.
            var yawQuat = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, (float)(Math.PI / 2 + geo.Longitude.Radians));
            var latQuat = Quaternion.CreateFromAxisAngle(Vector3.UnitX, (float)(Math.PI / 2 - geo.Latitude.Radians));
            // Concatenate applies its first argument first, so the latitude tilt comes before the
            // longitude turn.
            var localToGeocentricQuat = Quaternion.Concatenate(latQuat, yawQuat);

            // Create rotation quaternions based on the body's pitch, roll and heading.
            var pitchQuat = Quaternion.CreateFromAxisAngle(Vector3.UnitX, (float)pitchRoll.Pitch.Radians);
            var rollQuat = Quaternion.CreateFromAxisAngle(Vector3.UnitY, (float)pitchRoll.Roll.Radians);
            // Negating the heading makes a positive heading turn the arm clockwise when seen from
            // +Z.
            var headingQuat = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, -(float)heading.Heading.Radians);

            // Roll is applied before pitch.
            var pitchRollQuat = Quaternion.Concatenate(rollQuat, pitchQuat);

            // Rotate the body-frame lever arm into the world (geocentric) frame.
            var rotatedLeverArm =
                Vector3.Transform(
                Vector3.Transform(Vector3.Transform(leverArm.SensorToBodyLeverArmVector3, pitchRollQuat), headingQuat), localToGeocentricQuat);

            // Apply the rotated offset to the body's geocentric coordinate.
            var sensorX = originGeoc.X.Metres + rotatedLeverArm.X;
            var sensorY = originGeoc.Y.Metres + rotatedLeverArm.Y;
            var sensorZ = originGeoc.Z.Metres + rotatedLeverArm.Z;

            // Convert back to geographic and then to grid (2D).
            var sensorGeoc = (Geocentric)Geodesy.Instance.Working.SourceGeographic2DCrs.SourceGeocentricCrsDefinition
                .ToCoordinate(sensorX, sensorY, sensorZ);
            var sensorGeo = Geodesy.Instance.Working.SourceGeographic2DCrs.GeographicFromGeocentric(sensorGeoc);

            return Geodesy.Instance.Working.ToProjected2D(sensorGeo);
        }

        #endregion

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // Observations older than this are passed as out of range to the observer.
            var maxAge = TimeSpan.FromSeconds(10);

            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    // The snapshot is taken for a time 250 ms before now; BodyData keeps the
                    // observation's own SystemTime, which is later checked against maxAge.
                    var systemTime = TimeController.SystemNow - TimeSpan.FromMilliseconds(250);
                    var geo = _bodyStateObserver.GetGeographic2DObservation(systemTime, maxAge);
                    var heading = _bodyStateObserver.GetHeadingObservation(systemTime, maxAge);
                    // If either observation is missing, this clears the previous snapshot.
                    _bodyData = BodyData.Create(geo, heading);

                    // Cancelling during the wait throws OperationCanceledException, which ends the
                    // loop.
                    await Task.Delay(Config.VehicleMinUpdateInterval, stoppingToken);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception e)
                {
                    _logger.LogError(e, $"Magnetic field position error", Config.Name);
                    // After any other error the loop waits five seconds before trying again.
                    await Task.Delay(TimeSpan.FromSeconds(5), stoppingToken);
                }
            }
        }

        // Operations: These methods are for controlling the magnetic field calculation and heat map generation.
        public async Task BeginCompensationAsync(string suffix)
        {
            // Sends are awaited in turn, so a failing control stops the sends to the controls
            // after it.
            foreach (var telvalorControl in _telvalorControlItems)
            {
                await telvalorControl.SendBeginCompAsync(suffix);
            }
        }

        public async Task EndCompensationAsync()
        {
            foreach (var telvalorControl in _telvalorControlItems)
            {
                await telvalorControl.SendEndCompAsync();
            }
        }

        public async Task NewDataFileAsync(string? lineNumber = null, string? lineTag = null)
        {
            foreach (var telvalorControl in _telvalorControlItems)
            {
                await telvalorControl.SendNewDataFileAsync(lineNumber, lineTag);
            }
        }

        public async Task NewLoggingPathAsync(string path)
        {
            foreach (var telvalorControl in _telvalorControlItems)
            {
                await telvalorControl.SendNewLoggingPathAsync(path);
            }
        }

        public async Task SaveAsync()
        {
            foreach (var telvalorControl in _telvalorControlItems)
            {
                await telvalorControl.SendSaveAsync();
            }
        }

        public async Task ResetAsync()
        {
            foreach (var telvalorControl in _telvalorControlItems)
            {
                await telvalorControl.SendResetAsync();
            }
        }

        public async Task StopAsync()
        {
            foreach (var telvalorControl in _telvalorControlItems)
            {
                await telvalorControl.SendStopAsync();
            }
        }

        public async Task RestartAsync()
        {
            foreach (var sensorCalculation in _sensorCalculations)
            {
                // Heat maps are cleared before any restart command is sent.
                sensorCalculation.ClearHeatMap();
            }

            foreach (var telvalorControl in _telvalorControlItems)
            {
                await telvalorControl.SendRestartAsync();
            }
        }

        public Task ReportAsync()
        {
            // Completes at once without doing anything.
            return Task.CompletedTask;
        }

        public async Task StartCaptureAsync(string? lineNumber = null, string? lineTag = null)
        {
            // If already running, no new data file is requested and the stored line values stay as
            // they are.
            if (!CanStartCapture()) return;

            _lineNumber = lineNumber;
            _lineTag = lineTag;

            // The new data file command goes out before the service and sensors start.
            await NewDataFileAsync(lineNumber, lineTag);
            await StartAsync(CancellationToken.None);
        }

        public bool CanStartCapture()
        {
            return !IsRunning;
        }

        public async Task EndCaptureAsync()
        {
            // Empty strings are sent as line number and tag before stopping.
            await NewDataFileAsync(String.Empty, String.Empty);
            await StopAsync(CancellationToken.None);
        }

        public bool CanEndCapture()
        {
            return IsRunning;
        }

        public Task ClearCaptureAsync()
        {
            foreach (var sensorCalculation in _sensorCalculations)
            {
                sensorCalculation.ClearHeatMap();
            }

            // With both values empty, a later save falls back to a timestamped base name.
            _lineNumber = String.Empty;
            _lineTag = String.Empty;

            return Task.CompletedTask;
        }

        public bool CanClearCapture()
        {
            return true;
        }

        /// <summary>
        /// Whitespace counts as missing. For example, "L12" and "A" give "L12-A", only "L12" gives
        /// "L12", and neither gives the local time as yyyyMMdd_HHmmss.
        /// </summary>
        internal static string CreateReportBaseFileName(
            string? lineNumber,
            string? lineTag)
        {
            if (!string.IsNullOrWhiteSpace(lineNumber)
                && !string.IsNullOrWhiteSpace(lineTag))
            {
                return lineNumber + "-" + lineTag;
            }

            if (!string.IsNullOrWhiteSpace(lineNumber))
            {
                return lineNumber ?? "";
            }

            if (!string.IsNullOrWhiteSpace(lineTag))
            {
                return lineTag ?? "";
            }

            return DateTime.Now.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) ?? "";
        }

        internal static (string directory, string baseFileName) GetDirectoryAndBaseFileName(
            string calcName,
            string? lineNumber,
            string? tag)
        {
            string directory;

            // A line number adds its own subfolder under the calculation's folder.
            if (!string.IsNullOrWhiteSpace(lineNumber))
            {
                directory = Path.Combine(
                    ElleVo.Common.Config.LocalDataProjectFolder, 
                    FileHelpers.MakeValidFileName(calcName, '_'),
                    FileHelpers.MakeValidFileName(lineNumber, '_'));
            }
            else
            {
                directory = Path.Combine(
                    ElleVo.Common.Config.LocalDataProjectFolder, 
                    FileHelpers.MakeValidFileName(calcName, '_'));
            }

            // The folder is created if it does not exist, so the sensors can write into it.
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            var fileBase = CreateReportBaseFileName(lineNumber, tag);
            // The tag is not sanitized earlier, so the combined base name is cleaned here.
            var validFileBase = FileHelpers.MakeValidFileName(fileBase, '_');

            return (directory, validFileBase);
        }

        public Task SaveCaptureAsync()
        {
            (string directory, string baseFileName) = GetDirectoryAndBaseFileName(Name, _lineNumber, _lineTag);

            foreach(var sensorCalculation in _sensorCalculations)
            {
                // For example, base "L12-A" and a sensor named "S1" give "L12-A-S1".
                string heatMapFileName = $"{baseFileName}-{FileHelpers.MakeValidFileName(sensorCalculation.Name, '_')}";
                sensorCalculation.SaveHeatMap(directory, heatMapFileName);
            }

            return Task.CompletedTask;
        }

        public bool CanSaveCapture()
        {
            return true;
        }

        /// <summary>
        /// A fixed grid position and heading with the time of the position sample.
        /// </summary>
        private class BodyData
        {
            private readonly TimeSpan _systemTime;
            private readonly Projected2D _bodyOrigin;
            /// <summary>
            /// Cosine and sine of the heading are computed once per snapshot and reused for every
            /// lever-arm query.
            /// </summary>
            private readonly double _cosTheta;
            private readonly double _sinTheta;


            public static BodyData? Create(
                Geographic2DObservation? geographic2DObs,
                HeadingObservation? headingObs)
            {
                if (geographic2DObs == null || headingObs == null)
                {
                    return null;
                }

                var grid = Geodesy.Instance.Working.GeoToGrid(geographic2DObs.Geographic2D);

                return new BodyData(geographic2DObs.SystemTime, grid, headingObs.Heading);
            }

            private BodyData(TimeSpan systemTime, Projected2D bodyOrigin, Angle heading)
            {
                _systemTime = systemTime;
                _bodyOrigin = bodyOrigin;
                _cosTheta = Math.Cos(heading.Radians);
                _sinTheta = Math.Sin(heading.Radians);
            }

            public Projected2D CalculateLeverArmPosition(TimeSpan systemTime, LeverArm leverArm, TimeSpan maxAge)
            {
                // A snapshot older than maxAge gives Invalid; a snapshot newer than systemTime
                // gives a negative difference and is accepted.
                if (systemTime - _systemTime > maxAge)
                {
                    return Projected2D.Invalid;
                }

                // With heading θ, lever-arm X moves along (cos θ, −sin θ) and Y along (sin θ, cos
                // θ) in (easting, northing). At θ = 0, X adds to easting and Y to northing. At θ =
                // 90°, Y = 1 adds 1 to easting and X = 1 takes 1 from northing.
                var northing =
                    _bodyOrigin.Northing
                    - leverArm.X * _sinTheta
                    + leverArm.Y * _cosTheta;
                // The result is tagged with the working CRS code so it can be read in that grid.
                var sensorGrid =
                    new Projected2D(
                        _bodyOrigin.Easting
                        + leverArm.X * _cosTheta
                        + leverArm.Y * _sinTheta,
                        northing)
                    { CrsCode = Geodesy.Instance.Working.CrsCode };

                return sensorGrid;
            }
        }
    }
}
