namespace ElleVo.Calculations.RigidBody.Models
{
    /// <summary>
    /// The linear velocity sensors of a rigid body, in priority order.
    /// </summary>
    public class LinearVelocityCalculationConfig : SensorCalculationConfig<LinearVelocitySensorConfig>
    {
        public LinearVelocityCalculationConfig()
        {
        }

        public LinearVelocityCalculationConfig(LinearVelocityCalculationConfig other)
            : base(other, i => new LinearVelocitySensorConfig(i))
        {
        }
    }
}
