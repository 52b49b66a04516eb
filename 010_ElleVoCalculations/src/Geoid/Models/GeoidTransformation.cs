/*
 * Converts paired elevation and latitude/longitude observations into heights in the other vertical
 * datum. A config names two input sources, a geoid model file and a conversion direction.
 * ApplyConfig loads the geoid grid into geoidModel, cancels any running loop and starts
 * ExecuteAsync on the thread pool. That loop matches each elevation with the position that has the
 * same timestamp, samples the geoid undulation there, and publishes the undulation and the shifted
 * elevation on two child data sources. Each processed elevation yields a CalculationState that
 * becomes State and is raised through StateChanged. The loop stops when Unload or a later
 * ApplyConfig cancels its token.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.BigTextView.Models;
using ElleVo.Calculations.Geoid.Events;
using ElleVo.Calculations.Models;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.Geodetics.Geoid;
using ElleVo.NavViewCore.Observations;
using Microsoft.Extensions.Logging;

namespace ElleVo.Calculations.Geoid.Models
{
    internal class GeoidTransformation : ICalculation, IUniqueName, ILoadable
    {
        private readonly ILogger _logger;

        /// <summary>
        /// Child outputs made in the constructor, so they exist before any ExecuteAsync run
        /// publishes to them.
        /// </summary>
        private readonly DataSource<ElevationObservation> outputElevationDataSource;
        private readonly DataSource<DistanceObservation> undulationDataSource;

        /// <summary>
        /// Replaced by LoadGeoidFile and read by the loop for every matched observation, so a
        /// running loop picks up a newly loaded grid; null means no usable model, and states then
        /// carry only the reference values.
        /// </summary>
        private IGeoidModel geoidModel;
        /// <summary>
        /// Holds the token of the loop started last; ApplyConfig cancels it before creating a new
        /// one, so the previous loop is told to stop before the next one starts.
        /// </summary>
        private CancellationTokenSource _cts;

        internal static readonly string CalculationType = "Geoid Transformation";
        internal static readonly string CalculationTypeDisplayName = "Geoid elevation transform";
        internal static readonly string CalculationDescription = "Performs the conversion between ellipsoid and orthometric heights.";
        
        public GeoidTransformation(Guid id, ILogger logger)
        {
            Id = id;
            _logger = logger;
            Config = new GeoidTransformationConfig();
            // Stays Invalid until the loop reports its first processed elevation.
            State = CalculationState.Invalid;
            DataSource = DataSourceFactory.Create(this);
            // Transformed elevations go to the first child, and the undulation used for each goes
            // to the second.
            outputElevationDataSource = DataSource.AddChild<ElevationObservation>("OutputElevation", "Elevation", null);
            undulationDataSource = DataSource.AddChild<DistanceObservation>("Undulation", "Undulation", null);

            TextItem = null;

            ViewModelFactory = new GeoidTransformationViewModelFactory(this);
        }

        /// <summary>
        /// Writes the config's elements and adds Version, Type and Id attributes on the same
        /// element; FromXElement reads back only the config values, so Id comes from the
        /// constructor argument.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var element = Config.ToXElement(name);
            element.Add(
                new XAttribute("Version", 1.0),
                new XAttribute("Type", CalculationType),
                new XAttribute("Id", Id));

            return element;
        }

        public void FromXElement(XElement element)
        {
            Config.FromXElement(element);
        }

        /// <summary>
        /// Reads the XML into the existing Config instance, then reloads the geoid file and
        /// restarts the loop with it.
        /// </summary>
        public void ApplyConfig(XElement element)
        {
            Config.FromXElement(element);
            ApplyConfig(Config);
        }

        public Guid Id { get; }

        public string Name => Config.Name;

        public string Description => string.Empty;

        public Color Color { get; set; }

        public DataSource DataSource { get; }

        public TextItem TextItem { get; }

        public ICalculationViewModelFactory ViewModelFactory { get; private set; }

        public GeoidTransformationConfig Config { get; private set; }

        public CalculationState State { get; private set; }

        public event EventHandler ConfigChanged;

        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<CalculationStateEventArgs> StateChanged;

        /// <summary>
        /// State is stored before the event is raised, so handlers and anything polling State see
        /// the same object. Exceptions from handlers are caught and dropped, so they never reach
        /// the processing loop's catch.
        /// </summary>
        private void NotifyCalculationStateChanged(CalculationState state)
        {
            State = state;
            var handler = StateChanged;

            try
            {
                handler?.Invoke(this, state);
            }
            catch
            {
                // ignored
            }
        }

        public void Load()
        {
        }

        /// <summary>
        /// Starts processing with whatever Config holds at this point, including values set earlier
        /// by FromXElement.
        /// </summary>
        public void OnLoaded()
        {
            ApplyConfig(Config);
        }

        public void Unload()
        {
            // The loop's pending wait then throws OperationCanceledException, the method returns,
            // and both channels are disposed.
            _cts?.Cancel();
        }

        public void OnUnloaded()
        {
        }

        internal void UpdateConfig(GeoidTransformationConfig config)
        {
            // Config is assigned before the config is applied, because ExecuteAsync reads Config
            // for source ids and Conversion when it runs.
            Config = config;
            ApplyConfig(config);
            NotifyConfigChanged();
        }

        /// <summary>
        /// The file loads synchronously on the caller's thread before the old loop is cancelled.
        /// Meanwhile the old loop keeps running and sees geoidModel as null while the new file is
        /// read. The task from Task.Run is not kept, so callers get no completion or error from it.
        /// </summary>
        private void ApplyConfig(GeoidTransformationConfig config)
        {
            LoadGeoidFile(config.GeoidModelFile);
            _cts?.Cancel();
            _cts = new CancellationTokenSource();

            // Fire and forget
            Task.Run(() => ExecuteAsync(_cts.Token));
        }

        /// <summary>
        /// The reader is chosen by the file extension, ignoring case: .xyz, .isg or .bin. Any other
        /// extension, including an empty name, logs a warning. Reader exceptions are logged, not
        /// thrown. A null name also ends in the catch, because GetExtension returns null. Whenever
        /// no model results, a modal error box is shown.
        /// </summary>
        private void LoadGeoidFile(string fileName)
        {
            try
            {
                // Cleared first, so a failed load never leaves the model from an earlier file in
                // place.
                geoidModel = null;
                switch (Path.GetExtension(fileName).ToLowerInvariant())
                {
                    case ".xyz":
                        var xyzGeoid = new XyzGeoid(fileName);
                        geoidModel = xyzGeoid.GeoidModel;
                        break;

                    case ".isg":
                        var isGeoid = new IsGeoid(fileName);
                        geoidModel = isGeoid.GeoidModel;
                        break;

                    case ".bin":
                        var vdBinary = new VDatumBinary(fileName);
                        geoidModel = vdBinary.GeoidModel;
                        break;

                    default:
                        _logger.LogWarning("Geoid file {Filename} is not supported", fileName);
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error loading geoid file {Filename}", fileName);
            }

            if (geoidModel == null)
            {
                // Invoke runs the box on the UI thread and blocks the caller until it is closed,
                // whichever thread called.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show("Failed to load geoid model " + fileName, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                });
            }
        }
        
        /// <summary>
        /// Source ids are resolved once per run, so changing them needs another ApplyConfig. If
        /// either source is missing, the run logs an error and ends with no output.
        /// </summary>
        protected async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            var geographic2DDataSource = RealTimeObservationService.FindDataSource<Geographic2DObservation>(Config.Geographic2DDataSourceId);
            if (geographic2DDataSource == DataSource<Geographic2DObservation>.None)
            {
                _logger.LogError("{Name} Geographic2D source {Id} is not available", Name, Config.Geographic2DDataSourceId);
                return;
            }

            var elevationDataSource = RealTimeObservationService.FindDataSource<ElevationObservation>(Config.ElevationDataSourceId);
            if (elevationDataSource == DataSource<ElevationObservation>.None)
            {
                _logger.LogError("{Name} Elevation source {Id} is not available", Name, Config.ElevationDataSourceId);
                return;
            }

            // Each input is buffered in a bounded channel of 25 observations; both are disposed
            // when the method returns.
            using var elevationChannel = DataSourceChannel<ElevationObservation>.CreateBounded(elevationDataSource, 25, true, true);
            using var geographic2DChannel = DataSourceChannel<Geographic2DObservation>.CreateBounded(geographic2DDataSource, 25, true, true);

            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    // Elevations set the pace: nothing happens until one arrives, and a completed
                    // elevation channel ends the run.
                    if (!await elevationChannel.Reader.WaitToReadAsync(stoppingToken).ConfigureAwait(false))
                        return;

                    // Drains all buffered elevations; each normally produces one state
                    // notification, with flags only for the stages it passed.
                    while (elevationChannel.Reader.TryRead(out var elevationObservation))
                    {
                        CalculationState state = new()
                        {
                            ReferenceElevation = elevationObservation.Elevation
                        };
                        
                        if (state.ReferenceElevation.IsValid)
                            state.CalculationStateFlags |= CalculationStateFlags.ReferenceElevationValid;

                        // If the position channel completes, this break leaves the drain loop with
                        // no notification for this elevation, and the outer loop waits for
                        // elevations again.
                        if (!await geographic2DChannel.Reader.WaitToReadAsync(stoppingToken).ConfigureAwait(false))
                            break;

                        // Peeking aligns positions to this elevation by SystemTime and keeps a
                        // newer position queued. Example: elevation at t=10 with positions 8 and
                        // 10 queued: 8 is older and discarded, 10 matches and is consumed. With
                        // only 12 queued, matching stops, the state keeps just the elevation flag,
                        // and 12 waits for the next elevation.
                        while (geographic2DChannel.Reader.TryPeek(out var geographic2DObservation))
                        {
                            var compare = geographic2DObservation.SystemTime.CompareTo(elevationObservation.SystemTime);
                            if (compare == 0)
                            {
                                geographic2DChannel.Reader.TryRead(out geographic2DObservation);
                                state.ReferenceGeographic2D = geographic2DObservation.Geographic2D;
                                if (state.ReferenceGeographic2D.IsValid)
                                    state.CalculationStateFlags |= CalculationStateFlags.ReferenceGeographic2DValid;

                                // Each break below ends matching for this elevation but still
                                // notifies the partial state, whose flags show the last stage that
                                // succeeded.
                                if (geoidModel == null)
                                    break;

                                state.CalculationStateFlags |= CalculationStateFlags.GeoidModelValid;
                                // Sampled at longitude, then latitude, in decimal degrees; NaN
                                // means no value at this position and stops here.
                                var x = geoidModel.GetValue(geographic2DObservation.Longitude.DecimalDegrees,
                                    geographic2DObservation.Latitude.DecimalDegrees);

                                if (double.IsNaN(x))
                                    break;

                                // The raw sample is taken in the elevation's own units, so
                                // undulation and height share units.
                                var undulation = Common.Units.Length.FromUnit(x, elevationObservation.Elevation.Units);
                                state.Undulation = undulation;
                                if (!state.Undulation.IsValid)
                                    break;

                                state.CalculationStateFlags |= CalculationStateFlags.UndulationValid;
                                undulationDataSource.Publish(new DistanceObservation(elevationObservation.SystemTime, undulation));

                                // Ellipsoidal height h minus undulation N gives orthometric height
                                // H, and the reverse adds N. Example: h = 45.2 and N = 30.5 give H
                                // = 14.7, and H = 14.7 gives back 45.2. An unknown Conversion
                                // throws to the generic catch, which drops this elevation's
                                // notification after its undulation has already been published.
                                var transformedElevation = Config.Conversion switch
                                {
                                    Conversion.EllipsoidalToOrthometric => elevationObservation.Elevation.Add(-x),
                                    Conversion.OrthometricToEllipsoidal => elevationObservation.Elevation.Add(x),
                                    _ => throw new ArgumentOutOfRangeException()
                                };

                                state.CalculatedHeight = transformedElevation;
                                if (!state.CalculatedHeight.IsValid)
                                    break;

                                state.CalculationStateFlags |= CalculationStateFlags.CalculatedHeightValid;
                                // The output keeps the input's timestamp and SigmaElevation
                                // unchanged.
                                outputElevationDataSource.Publish(new ElevationObservation(elevationObservation.SystemTime, transformedElevation, elevationObservation.SigmaElevation));
                                break;
                            }

                            if (compare < 0)
                            {
                                _logger.LogDebug("Geographic2D timestamp is < elevation timestamp");
                                geographic2DChannel.Reader.TryRead(out geographic2DObservation);
                            }
                            else
                            {
                                _logger.LogDebug("Geographic2D timestamp is > elevation timestamp");
                                break;
                            }
                        }

                        NotifyCalculationStateChanged(state);
                    }
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Observation source error", Name);
                }
            }
        }
    }
}
