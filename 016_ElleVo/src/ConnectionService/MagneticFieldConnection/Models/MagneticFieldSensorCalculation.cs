/*
 * Runs a background worker that drains magnetic field observations from a bounded channel. It
 * places each reading at a position computed by the shared MagneticFieldCalculation from the
 * reading's time and the sensor's lever arm, and averages the total field in nanotesla into a heat
 * map grid. The worker tracks the lowest and highest values seen, so an auto range colour map can
 * follow them; a manual range comes from config instead. UpdateConfig rewires the data source and
 * rebuilds the grid or colour map only when the relevant settings differ. GetState hands out the
 * serialized grid when its version changes, and SaveHeatMap writes it as a PNG with world file
 * plus an ESRI ASCII grid.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Services;
using ElleVo.Common.SparseGrids;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.NavViewCore.Observations;
using Microsoft.Extensions.Logging;

namespace ElleVo.ConnectionService.MagneticFieldConnection.Models
{
    internal class MagneticFieldSensorCalculation : BackgroundService, IMagneticFieldSensor, IUniqueName
    {
        #region Fields

        private readonly ILogger _logger;
        private readonly DataSourceChannel<MagneticFieldObservation> _magneticFieldDataSourceChannel;
        private readonly MagneticFieldCalculation _magneticFieldCalculation;
        private Lazy<ColorMapItem> _lazyColorMapItem;
        private float _rangeMin;
        private float _rangeMax;
        private bool _isRunning;
        private DateTime _lastUpdateTime = DateTime.MinValue;

        #endregion

        #region Constructor

        public MagneticFieldSensorCalculation(MagneticFieldSensorConfig config, MagneticFieldCalculation magneticFieldCalculation, ILogger logger)
        {
            Config = config;
            _magneticFieldCalculation = magneticFieldCalculation;
            _logger = logger;
            // The channel holds up to 100 observations and starts on DataSource.None, so nothing
            // arrives until ApplyConfig binds the configured source.
            _magneticFieldDataSourceChannel = DataSourceChannel<MagneticFieldObservation>.CreateBounded(DataSource<MagneticFieldObservation>.None, 100, true, false);
            // The range starts inverted so the first reading sets both bounds; until then SetRange
            // would reject it because max is not above min.
            _rangeMin = float.MaxValue;
            _rangeMax = float.MinValue;
            // The colour map is read through a delegate, so the builder uses whatever
            // _lazyColorMapItem holds when it renders, including after it is replaced or set to
            // null.
            HeatMapBuilder = new HeatMapBuilder(logger)
                .WithHeatMap(new HeatMap(Config.BinSize.Projected2DValue, HeatMapBinAggregation.Average), false)
                .WithColorMapItem(() => { return _lazyColorMapItem?.Value; });

            // Config already equals config here, so the bin size and palette comparisons find no
            // change; only the data source, control and manual range take effect.
            ApplyConfig(config);
        }

        #endregion

        #region Properties

        public MagneticFieldSensorConfig Config { get; private set; }

        /// <summary>
        /// Gets the sensor id
        /// </summary>
        public Guid Id => Config.Id;

        /// <summary>
        /// Gets the sensor name
        /// </summary>
        public string Name => Config.Name;

        /// <summary>
        /// Gets the sensor description
        /// </summary>
        public string Description => Config.Description;

        /// <summary>
        /// Gets the heat map builder
        /// </summary>
        public HeatMapBuilder HeatMapBuilder { get; }

        /// <summary>
        /// Gets the color map item
        /// </summary>
        public ColorMapItem ColorMapItem => _lazyColorMapItem?.Value;

        #endregion

        #region Methods

        public event EventHandler<EventArgs> ConfigChanged;
        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<EventArgs> HeatMapChanged;
        public void UpdateConfig(MagneticFieldSensorConfig config)
        {
            // A null or equal config is ignored, so a no-op update raises no ConfigChanged.
            if(config == null || Config.Equals(config))
            {
                return;
            }

            // ApplyConfig has to run before Config is replaced, because it compares the new values
            // against the current Config to decide what to rebuild.
            ApplyConfig(config);
            Config = config;
            NotifyConfigChanged();
        }

        private void ApplyConfig(MagneticFieldSensorConfig config)
        {
            // Only a data source that also exposes an ITelvalorControl provides TelvalorControl;
            // any other source, or none, clears it.
            var dataSource = RealTimeObservationService.FindDataSource<MagneticFieldObservation>(config.DataSourceId);

            if (dataSource is IControlInterface<ITelvalorControl> telvalorControlInterface)
            {
                TelvalorControl = telvalorControlInterface.ControlInterface;
            }
            else
            {
                TelvalorControl = null;
            }

            // The channel switches to the new source and is told whether the worker is running;
            // before StartAsync this is false.
            _magneticFieldDataSourceChannel.UpdateDataSource(dataSource, _isRunning);

            if (config.BinSize != Config.BinSize)
            {
                // A new bin size swaps in an empty heat map of that size.
                HeatMapBuilder.WithHeatMap(new HeatMap(config.BinSize.Projected2DValue, HeatMapBinAggregation.Average), true);
            }

            if (config.Palette != Config.Palette || config.AutoRange != Config.AutoRange)
            {
                // With auto range on, the worker rebuilds the dropped colour map on its next
                // reading, because it checks for null.
                _lazyColorMapItem = null;
            }

            if (!config.AutoRange)
            {
                // If MaxRange is not above MinRange, SetRange keeps the previous colour map, which
                // may be null.
                SetRange(config.MinRange, config.MaxRange, config.Palette);
            }

        }

        public ITelvalorControl TelvalorControl { get; private set; }

        public void ClearHeatMap()
        {
            _rangeMin = float.MaxValue;
            _rangeMax = float.MinValue;

            // The replacement grid uses the current bin size, so clearing keeps the sensor's
            // resolution.
            HeatMapBuilder.WithHeatMap(new HeatMap(Config.BinSize.Projected2DValue, HeatMapBinAggregation.Average), false);

            // Only an auto range colour map is dropped, as the worker rebuilds just that one; a
            // manual range keeps its colour map.
            if (Config.AutoRange)
            {
                _lazyColorMapItem = null;
            }
        }

        public void SetRange(float rangeMin, float rangeMax, string palette)
        {
            // Equal or reversed bounds are ignored; for example, 50 and 50 leaves the existing
            // colour map in place.
            if (rangeMax <= rangeMin) return;

            // Lazy defers building the colour map until it is first read, so several range changes
            // between renders cost one construction.
            _lazyColorMapItem = new Lazy<ColorMapItem>(() => 
                ColorMapItem.CreateWithTransparency(new ColorMapConfig {Lower = rangeMin, Upper = rangeMax, Palette = palette}));
        }

        private void SetAutoRange(float rangeMin, float rangeMax)
        {
            // Observed extremes drive the colour map only under auto range; a manual range stays
            // as configured.
            if (!Config.AutoRange) return;

            SetRange(rangeMin, rangeMax, Config.Palette);
        }

        public MagneticFieldSensorState GetState(long previousVersion)
        {
            // Null means there is nothing new: either no grid yet, or the caller already holds
            // this version, e.g. previousVersion 7 against data version 7.
            if (!HeatMapBuilder.HasHeatMap || HeatMapBuilder.GetDataVersion() == previousVersion)
                return null;

            return new MagneticFieldSensorState(Id, HeatMapBuilder.GetDataVersion(), _rangeMin, _rangeMax, HeatMapBuilder.SerializeToBytes());
        }
        #endregion

        #region BackgroundService Members

        /// <summary>
        /// Starts background service work.
        /// </summary>
        /// <param name="cancellationToken">Used cancel background service work.</param>
        /// <returns></returns>
        public override Task StartAsync(CancellationToken cancellationToken)
        {
            // Reapplying the config on start binds the channel to whatever source is currently
            // registered for DataSourceId.
            ApplyConfig(Config);
            _magneticFieldDataSourceChannel.Subscribe();
            _isRunning = true;
            return base.StartAsync(cancellationToken);
        }

        /// <summary>
        /// Stops background service work.
        /// </summary>
        public override Task StopAsync(CancellationToken cancellationToken)
        {
            // Stopping unsubscribes and clears queued readings, so a restart sees only new
            // observations.
            _isRunning = false;
            _magneticFieldDataSourceChannel.Unsubscribe();
            _magneticFieldDataSourceChannel.Clear();
            return base.StopAsync(cancellationToken);
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            _logger.LogInformation("magnetic field sensor {Name} calculation has started.", Config.Name);
            while (!stoppingToken.IsCancellationRequested)
            {

                if (stoppingToken.IsCancellationRequested)
                {
                    break;
                }

                var rangeChange = false;

                try
                {
                    while (_magneticFieldDataSourceChannel.Reader.TryRead(out var dataItem))
                    {
                        // Readings of a disabled sensor are still read and discarded, so they do
                        // not pile up in the bounded channel.
                        if (!Config.IsEnabled)
                        {
                            continue;
                        }

                        var value = (float)dataItem.Total.NanoTesla;

                        // Readings with no valid position are skipped and leave the grid and range
                        // unchanged.
                        var position = _magneticFieldCalculation.CalculatePosition(dataItem.SystemTime, Config.LeverArm, TimeSpan.FromSeconds(30));
                        if (position.IsValid == false)
                            continue;

                        HeatMapBuilder.AddData(position.Easting.Projected2DValue, position.Northing.Projected2DValue, value);

                        _lastUpdateTime = dataItem.UtcTime;

                        // Min/range
                        if (value < _rangeMin)
                        {
                            _rangeMin = value;
                            rangeChange = true;
                        }

                        // Max/range
                        if (value > _rangeMax)
                        {
                            _rangeMax = value;
                            rangeChange = true;
                        }

                        // Example: a first reading of 48000 sets min and max to 48000, which
                        // SetRange rejects. The colour map stays null, so the next reading
                        // retries. A reading of 48100 raises max and builds a 48000 to 48100 map.
                        if (rangeChange || _lazyColorMapItem == null)
                        {
                            SetAutoRange(_rangeMin, _rangeMax);
                            rangeChange = false;
                        }
                    }

                    // True means more data is waiting, so the loop restarts at once and skips the
                    // 500 ms pause.
                    if (await _magneticFieldDataSourceChannel.Reader.WaitToReadAsync(stoppingToken).ConfigureAwait(false))
                        continue;
                }
                catch (TaskCanceledException)
                {
                    // Cancellation of the wait ends the worker.
                    break;
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    // Any other failure is logged and the loop carries on after the pause.
                    _logger.LogError(ex, "Error performing magnetic field sensor calculation.");
                }

                // The pause runs after the wait reports no more data or after a logged error.
                await Task.Delay(TimeSpan.FromMilliseconds(500), stoppingToken);
            }
            _logger.LogInformation("magnetic field sensor {Name} calculation has stopped.", Config.Name);
        }
        #endregion

        public void SaveHeatMap(string directory, string baseSensorFileName)
        {
            SaveHeatMap(HeatMapBuilder, directory, baseSensorFileName);
        }

        internal static void SaveHeatMap(HeatMapBuilder heatMapBuilder, string directory, string baseSensorFileName)
        {
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // One render feeds both the PNG and its world file, so the image and its georeference
            // match.
            var imageData = heatMapBuilder.RenderToBitmapImage();

            SaveGeoPng(directory, baseSensorFileName, imageData);

            // The .asc grid takes the same base name with its own extension, made unique through
            // FileHelpers.
            using (var stream = FileHelpers.CreateFileWithUniqueName(directory, Path.ChangeExtension(baseSensorFileName, ".asc"), FileMode.CreateNew, FileAccess.Write, FileShare.Read, 1024))
            {
                heatMapBuilder.SerializeToEsriAsciiGrid(stream);
            }
        }

        private static void SaveGeoPng(string directory, string baseSensorFileName, (Range2D Bounds, double PixelSize, BitmapSource BitmapSource) imageData)
        {
            using (var stream = FileHelpers.CreateFileWithUniqueName(directory, Path.ChangeExtension(baseSensorFileName, ".png"), FileMode.CreateNew, FileAccess.Write, FileShare.Read, 1024))
            {
                PngBitmapEncoder pngEncoder = new PngBitmapEncoder
                {
                    Frames = { BitmapFrame.Create(imageData.BitmapSource) }
                };

                pngEncoder.Save(stream);

                using (var worldFile =
                       new StreamWriter(FileHelpers.CreateFileWithUniqueName(directory,
                           Path.ChangeExtension(baseSensorFileName, ".pgw"), FileMode.CreateNew, FileAccess.Write,
                           FileShare.Read, 1024)))
                {
                    // World file order is x pixel size, two rotation terms, then y pixel size,
                    // negative because image rows run from north to south.
                    worldFile.WriteLine(imageData.PixelSize.ToString("F3"));
                    worldFile.WriteLine("0");
                    worldFile.WriteLine("0");
                    worldFile.WriteLine((-imageData.PixelSize).ToString("F3"));

                    // World file coordinates name the centre of the top-left pixel. For MinX 1000
                    // and pixel size 2, this writes 1001.000, and MaxY gets half a pixel
                    // subtracted.
                    worldFile.WriteLine((imageData.Bounds.MinX + imageData.PixelSize * 0.5).ToString("F3"));
                    worldFile.WriteLine((imageData.Bounds.MaxY - imageData.PixelSize * 0.5).ToString("F3"));
                }
            }
        }

        public override void Dispose()
        {
            // The channel is disposed before the base service.
            _magneticFieldDataSourceChannel?.Dispose();
            base.Dispose();
        }
    }
}
