/*
 * Supplies elevation observations for a rigid body by binding the generic provider to the body
 * state's elevation data source and building one ElevationSource per configured sensor. Config is
 * null until UpdateConfig runs.
 */
using System.ComponentModel.Composition;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.Models
{
    public class ElevationCalculation : ObservationProvider<ElevationSource, ElevationObservation, ElevationSensorConfig>
    {
        public ElevationCalculation(RigidBodyCalculation rigidBodyCalculation)
            : base(rigidBodyCalculation, rigidBodyCalculation.BodyStateDataSource.ElevationDataSource)
        {
        }
        public override string Name => "Elevation";
        public ElevationCalculationConfig Config { get; private set; }
        /// <summary>
        /// Stores the config and updates the sensor configuration.
        /// </summary>
        public void UpdateConfig(ElevationCalculationConfig config)
        {
            Config = config;
            // Config is set first, then the lambda gives the base class a way to build a source
            // for each sensor config.
            UpdateSensorConfig(config.Sensors, sensorConfig => new ElevationSource(RigidBodyCalculation, sensorConfig));
        }
    }
}
