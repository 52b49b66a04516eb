namespace ElleVo.Calculations.RigidBody.Models
{
    /// <summary>
    /// The linear acceleration sensors of a rigid body, in priority order.
    /// </summary>
    public class LinearAccelerationCalculationConfig : SensorCalculationConfig<LinearAccelerationSensorConfig>
    {
        public LinearAccelerationCalculationConfig()
        {
        }

        public LinearAccelerationCalculationConfig(LinearAccelerationCalculationConfig other)
            : base(other, i => new LinearAccelerationSensorConfig(i))
        {
        }
    }
}
