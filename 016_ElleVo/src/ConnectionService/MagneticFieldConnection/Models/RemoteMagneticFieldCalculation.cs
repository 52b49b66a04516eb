/*
 * Mirrors a magnetic field calculation that runs elsewhere: its config defines the set of sensors,
 * and incoming connection state updates each sensor's heat map. UpdateConfig reconciles the sensor
 * list against the new config before storing it and raising ConfigChanged, so listeners see
 * sensors that already match the config. UpdateState routes each sensor state to the local sensor
 * with the same id. SaveCaptureAsync writes every sensor's heat map to disk. Sensors are created
 * and disposed here, during reconciliation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.ConnectionService.MagneticFieldConnection.NetworkServices;
using Microsoft.Extensions.Logging;

namespace ElleVo.ConnectionService.MagneticFieldConnection.Models;

class RemoteMagneticFieldCalculation : IMagneticFieldCalculation
{
    private readonly ILoggerFactory _loggerFactory;
    private readonly ILogger _logger;
    /// <summary>
    /// Sensors currently mirrored, kept in step with Config.Sensors by ApplyConfig and matched by
    /// Id.
    /// </summary>
    private readonly List<RemoteMagneticFieldSensor> _sensors = new();

    public RemoteMagneticFieldCalculation(
        MagneticFieldCalculationConfig config,
        ILoggerFactory loggerFactory
    )
    {
        _loggerFactory = loggerFactory;
        _logger = loggerFactory.CreateLogger<RemoteMagneticFieldCalculation>();
        
        // Runs the same reconciliation as later updates; since the list starts empty, each
        // configured sensor is created here.
        UpdateConfig(config);
    }

    public MagneticFieldCalculationConfig Config { get; private set; }
    
    public Guid Id => Config.Id;
    
    public string Name => Config.Name;
    
    public string Description => Config.Description;

    public IEnumerable<IMagneticFieldSensor> Sensors => _sensors;

    public event EventHandler<EventArgs> ConfigChanged;

    public void NotifyConfigChanged()
    {
        ConfigChanged?.Invoke(this, EventArgs.Empty);
    }

    public void UpdateConfig(MagneticFieldCalculationConfig config, bool isRemoteUpdate = false)
    {
        ApplyConfig(config);
        Config = config;
        NotifyConfigChanged();
    }
    
    protected virtual void ApplyConfig(MagneticFieldCalculationConfig config)
    {
        // Compare sensors
        var sensors = _sensors.FullOuterJoin(config.Sensors,
            (calc, calcConfig) => { return calc.Id == calcConfig.Id; });
        // ToList takes a snapshot of the pairs so that adding to and removing from _sensors inside
        // the loop does not disturb the enumeration.
        foreach (var (sensor, sensorConfig) in sensors.ToList())
        {
            if (sensor == null || sensorConfig == null)
            {
                if (sensorConfig == null)
                {
                    // A sensor whose id is no longer in the config is removed from the list and
                    // disposed.
                    _sensors.Remove(sensor);
                    sensor!.Dispose();
                }
                else
                {
                    var newMagneticFieldSensor = new RemoteMagneticFieldSensor(
                        sensorConfig,
                        this,
                        _logger
                    );
                    _sensors.Add(newMagneticFieldSensor);
                }
            }
            else
            {
                try
                {
                    // A failure on one sensor is logged, and the rest of the config is still
                    // applied.
                    sensor.UpdateConfig(sensorConfig);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex,
                        "Failed to update remote magnetic field sensor {Name}",
                        sensor.Name
                    );
                }
            }
        }
    }
    
    public void UpdateState(MagneticFieldConnectionState connectionState)
    {
        if (connectionState == null)
        {
            return;
        }
        foreach (var sensorState in connectionState.SensorStates)
        {
            try
            {
                // A state whose id has no local sensor is skipped, so state and config may arrive
                // in either order.
                var sensor = _sensors.FirstOrDefault(s => s.Id == sensorState.Id);
                if (sensor == null)
                {
                    continue;
                }

                sensor.UpdateState(sensorState);
            }
            catch (Exception ex)
            {
                // One bad sensor state is logged without stopping updates to the other sensors.
                _logger.LogError(ex,
                    "Failed to update remote magnetic field sensor state {Id}",
                    sensorState.Id
                );
            }
        }
    }

    public Task SaveCaptureAsync(string directory, string baseFileName)
    {
        foreach (var sensor in _sensors)
        {
            // Each sensor gets its own file: the base name, a dash, then the sensor name as
            // returned by MakeValidFileName with '_'.
            var sensorFileName = baseFileName + "-" + FileHelpers.MakeValidFileName(sensor.Name, '_');
            sensor.SaveHeatMap(directory, sensorFileName);
        }
        // The writes happen synchronously, so the returned task is already complete.
        return Task.CompletedTask;
    }

    public bool CanSaveCapture()
    {
        return true;
    }
}
