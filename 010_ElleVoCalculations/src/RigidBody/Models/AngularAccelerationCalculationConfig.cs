namespace ElleVo.Calculations.RigidBody.Models
{
    /// <summary>
    /// The angular acceleration sensors of a rigid body, in priority order.
    /// </summary>
    public class AngularAccelerationCalculationConfig : SensorCalculationConfig<AngularAccelerationSensorConfig>
    {
        public AngularAccelerationCalculationConfig()
        {
        }

        public AngularAccelerationCalculationConfig(AngularAccelerationCalculationConfig other)
            : base(other, i => new AngularAccelerationSensorConfig(i))
        {
        }
    }
}
