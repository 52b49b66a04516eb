/*
 * Keeps one sensor map view model and entity layer per sensor of the connection's magnetic field
 * calculation. At construction, and on each config change marshalled to the dispatcher, the
 * existing sensor view models are matched by id against the calculation's sensors. New sensors get
 * a layer and a view model, sensors that are gone are disposed, and matched ones receive the new
 * config. Dispose stops listening for config changes.
 */
using ElleVo.Common.Extensions;
using ElleVo.ConnectionService.MagneticFieldConnection.Models;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.ConnectionService.MagneticFieldConnection.ViewModels
{
    /// <summary>
    /// Primary <see cref="MapLayerViewModel"/> class for Map display of the Magnetic Field.
    /// </summary>
    internal class MagneticFieldMapLayerViewModel : MapLayerViewModel
    {
        private readonly MagneticFieldConnection.Models.MagneticFieldConnection _magneticFieldConnection;
        private readonly List<SensorMapViewModel> _sensorLayers = new List<SensorMapViewModel>();
        private readonly ILoggerFactory _loggerFactory;
        private readonly ILogger _logger;

        public MagneticFieldMapLayerViewModel(MagneticFieldConnection.Models.MagneticFieldConnection magneticFieldConnection, MapLayer mapLayer, ILoggerFactory loggerFactory) : base(mapLayer)
        {
            _magneticFieldConnection = magneticFieldConnection;
            _loggerFactory = loggerFactory;
            _logger = loggerFactory.CreateLogger<MagneticFieldMapLayerViewModel>();
            UpdateFromModel();

            magneticFieldConnection.ConfigChanged += OnConfigChanged;
        }

        private void OnConfigChanged(object sender, EventArgs e)
        {
            currentDispatcher.InvokeWithoutBlocking(UpdateFromModel);
        }

        private void UpdateFromModel()
        {
            // ToList fixes the join result before the loop adds to or removes from _sensorLayers.
            // In each pair, the side with no match is null.
            foreach ((SensorMapViewModel mapViewModel, IMagneticFieldSensor configSensor) in _sensorLayers
                .FullOuterJoin(_magneticFieldConnection.MagneticFieldCalculation.Sensors, (calc, calcConfig) =>
                    calc.Id == calcConfig.Id)
                .ToList())
            {
                if (mapViewModel == null)
                {
                    MapEntityLayerEx layer = MapLayer.CreateEntityLayer(configSensor);
                    MapLayer.AddLayer(layer);
                    // Only calculated sensors get a 500 ms timeout; every other sensor type passes
                    // null.
                    var timeout = configSensor is MagneticFieldSensorCalculation ? TimeSpan.FromMilliseconds(500) : (TimeSpan?)null;
                    var sensorMapViewModel = new SensorMapViewModel(configSensor, layer, _loggerFactory, timeout);
                    _sensorLayers.Add(sensorMapViewModel);
                }
                else if (configSensor == null)
                {
                    _sensorLayers.Remove(mapViewModel);
                    mapViewModel.Dispose();
                }
                else
                {
                    try
                    {
                        // A failed update is logged and the loop goes on with the remaining
                        // sensors.
                        mapViewModel.UpdateConfig(configSensor);
                    }
                    catch (Exception exception)
                    {
                        _logger.LogError(exception, "Failed to update magnetic field sensor {Name} map", mapViewModel.MagneticFieldSensor.Name);
                    }
                }
            }
        }

        public override void Dispose()
        {
            _magneticFieldConnection.ConfigChanged -= OnConfigChanged;

            base.Dispose();
        }
    }
}
