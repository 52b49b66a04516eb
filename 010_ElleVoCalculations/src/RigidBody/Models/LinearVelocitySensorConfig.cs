namespace ElleVo.Calculations.RigidBody.Models
{
    /// <summary>
    /// A linear velocity sensor of a rigid body.
    /// </summary>
    public class LinearVelocitySensorConfig : SensorConfig
    {
        public LinearVelocitySensorConfig()
        {
        }

        public LinearVelocitySensorConfig(LinearVelocitySensorConfig other)
            : base(other)
        {
        }
    }
}
