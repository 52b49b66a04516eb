/*
 * Turns lever-arm observations from one data source into georeferenced position and elevation
 * observations for one sensor. The observations arrive through a channel bounded to 100 items, and
 * ApplyConfig points that channel at the source named by config.DataSourceId. ExecuteAsync drains
 * the channel, calls Calculation.Exact for each item, and publishes the results through two child
 * data sources, Geographic2D and Elevation. StartAsync subscribes to the channel before the base
 * service starts; StopAsync unsubscribes and clears it.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Services;
using ElleVo.NavViewCore.Observations;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.Calculations.GeoRefLeverArm.Models
{
    internal class SensorCalculation : ElleVo.Common.Services.BackgroundService, ElleVo.Common.Interfaces.IUniqueName
    {
        private readonly ILogger _logger;
        private readonly DataSourceChannel<LeverArmObservation> _leverArmDataSourceChannel;
        private readonly Calculation _calculation;
        private readonly DataSource<Geographic2DObservation> _geographic2DDataSource;
        private readonly DataSource<ElevationObservation> _elevationDataSource;
        private bool _isRunning;

        public SensorCalculation(SensorConfig config, Calculation calculation, ILogger logger)
        {
            Config = config;
            _calculation = calculation;
            _logger = logger;
            DataSource = new DataSource(this);
            _geographic2DDataSource = DataSource.AddChild<Geographic2DObservation>("Geographic2D", "Geographic 2D");
            _elevationDataSource = DataSource.AddChild<ElevationObservation>("Elevation", "Elevation");
            // The channel starts on the None source and keeps at most 100 observations until
            // ApplyConfig connects the real source.
            _leverArmDataSourceChannel = DataSourceChannel<LeverArmObservation>.CreateBounded(DataSource<LeverArmObservation>.None, 100);
            ApplyConfig(config);
        }

        public SensorConfig Config { get; private set; }

        public Guid Id => Config.Id;

        public string Name => Config.Name;

        public string Description => Config.Description;

        public DataSource DataSource { get; }

        #region Events

        public event EventHandler<EventArgs> ConfigChanged;

        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        public void UpdateConfig(SensorConfig config)
        {
            // A null config, or one equal to the current config, is ignored, so no data source
            // swap happens and no ConfigChanged event is raised.
            if (config == null || Config.Equals(config))
            {
                return;
            }

            ApplyConfig(config);
            Config = config;
            NotifyConfigChanged();
        }

        private void ApplyConfig(SensorConfig config)
        {
            var dataSource = RealTimeObservationService.FindDataSource<LeverArmObservation>(config.DataSourceId);
            // The running flag is passed along so the channel knows whether the swapped-in source
            // needs an active subscription.
            _leverArmDataSourceChannel.UpdateDataSource(dataSource, _isRunning);
        }

        public override Task StartAsync(CancellationToken cancellationToken)
        {
            ApplyConfig(Config);
            _leverArmDataSourceChannel.Subscribe();
            _isRunning = true;
            return base.StartAsync(cancellationToken);
            
        }

        public override Task StopAsync(CancellationToken cancellationToken)
        {
            _isRunning = false;
            _leverArmDataSourceChannel.Unsubscribe();
            // Clearing drops buffered observations, so a later start does not process stale data.
            _leverArmDataSourceChannel.Clear();
            return base.StopAsync(cancellationToken);
        }

        #endregion

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            _logger.LogInformation("Lever arm sensor {Name} calculation has started.", Config.Name);

            // The outer loop restarts reading after an error or after the reader reports no more
            // data, with a 500 ms pause each time.
            while (!stoppingToken.IsCancellationRequested)
            {
                if (stoppingToken.IsCancellationRequested)
                    break;

                try
                {
                    // Wait until data present
                    while (await _leverArmDataSourceChannel.Reader.WaitToReadAsync(stoppingToken).ConfigureAwait(false))
                    {
                        while (_leverArmDataSourceChannel.Reader.TryRead(out var leverArmObs))
                        {
                            // skip if disabled
                            if (!Config.IsEnabled)
                            {
                                // Observations are still read while the sensor is disabled, so the
                                // bounded channel keeps draining, but they produce no output.
                                continue;
                            }

                            // Reference body observations older than 5 seconds relative to the
                            // observation time are not used.
                            var exactValues = _calculation.Exact(leverArmObs, Config.LeverArm, Config.Rotation, TimeSpan.FromSeconds(5));
                            // Position and elevation are published separately, each only when
                            // valid, and both carry the lever-arm observation's SystemTime.
                            if (exactValues.Item1.IsValid)
                            {
                                _geographic2DDataSource.Publish(new Geographic2DObservation(leverArmObs.SystemTime, exactValues.Item1));
                            }

                            if (exactValues.Item2.Height.IsValid)
                            {
                                _elevationDataSource.Publish(new ElevationObservation(leverArmObs.SystemTime, exactValues.Item2.Height));
                            }
                        }
                    }
                }
                catch (TaskCanceledException)
                {
                    // Cancellation ends the loop; any other exception is logged, and processing
                    // resumes after the pause.
                    break;
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error performing lever arm sensor calculation.");
                }

                await Task.Delay(TimeSpan.FromMilliseconds(500), stoppingToken);
            }

            _logger.LogInformation("Lever arm sensor {Name} calculation has stopped.", Config.Name);
        }

        public override void Dispose()
        {
            _leverArmDataSourceChannel?.Dispose();
            base.Dispose();
        }
    }
}
