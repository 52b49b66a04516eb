/*
 * Specializes the prioritized observation provider for linear velocity. Accepted results go to the
 * rigid body's linear-velocity data source, and each config update creates, updates or removes
 * sources through the base class.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.Models
{
    public class LinearVelocityCalculation : ObservationProvider<LinearVelocitySource, LinearVelocityObservation, LinearVelocitySensorConfig>
    {
        public override string Name => "Linear Velocity";

        public LinearVelocityCalculationConfig Config { get; private set; }

        public LinearVelocityCalculation(RigidBodyCalculation rigidBodyCalculation)
            : base(rigidBodyCalculation, rigidBodyCalculation.BodyStateDataSource.LinearVelocityDataSource)
        {
        }

        public void UpdateConfig(LinearVelocityCalculationConfig config)
        {
            Config = config;
            // Config is stored first. The factory only runs for sensor configs whose DataSourceId
            // has no existing source.
            UpdateSensorConfig(config.Sensors, (sensorConfig) =>
                new LinearVelocitySource(RigidBodyCalculation, sensorConfig));
        }
    }
}
