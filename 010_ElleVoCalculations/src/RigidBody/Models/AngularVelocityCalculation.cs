/*
 * Supplies angular velocity observations for a rigid body by tying the generic observation
 * provider to the body state's angular velocity data source and building one AngularVelocitySource
 * per configured sensor. Config stays null until UpdateConfig is first called.
 */
using System.ComponentModel.Composition;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.Models
{
    public class AngularVelocityCalculation : ObservationProvider<AngularVelocitySource, AngularVelocityObservation, AngularVelocitySensorConfig>
    {

        public AngularVelocityCalculation(RigidBodyCalculation rigidBodyCalculation)
            : base(rigidBodyCalculation, rigidBodyCalculation.BodyStateDataSource.AngularVelocityDataSource)
        {
        }

        public override string Name => "Angular Velocity";
        public AngularVelocityCalculationConfig Config { get; private set; }

        /// <summary>
        /// Stores the config and updates the sensor configuration.
        /// </summary>
        public void UpdateConfig(AngularVelocityCalculationConfig config)
        {
            Config = config;
            // Config is stored before the sensor update so that sources built here can read it.
            // The lambda tells the base class how to build a source from one sensor config.
            UpdateSensorConfig(config.Sensors, sensorConfig => new AngularVelocitySource(RigidBodyCalculation, sensorConfig));
        }
    }
}
