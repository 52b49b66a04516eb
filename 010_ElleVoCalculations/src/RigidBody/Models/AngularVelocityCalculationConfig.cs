namespace ElleVo.Calculations.RigidBody.Models
{
    /// <summary>
    /// The angular velocity sensors of a rigid body, in priority order.
    /// </summary>
    public class AngularVelocityCalculationConfig : SensorCalculationConfig<AngularVelocitySensorConfig>
    {
        public AngularVelocityCalculationConfig()
        {
        }

        public AngularVelocityCalculationConfig(AngularVelocityCalculationConfig other)
            : base(other, i => new AngularVelocitySensorConfig(i))
        {
        }
    }
}
