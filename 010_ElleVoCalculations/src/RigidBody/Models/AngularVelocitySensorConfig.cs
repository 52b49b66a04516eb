namespace ElleVo.Calculations.RigidBody.Models
{
    /// <summary>
    /// An angular velocity sensor of a rigid body.
    /// </summary>
    public class AngularVelocitySensorConfig : SensorConfig
    {
        public AngularVelocitySensorConfig()
        {
        }

        public AngularVelocitySensorConfig(AngularVelocitySensorConfig other)
            : base(other)
        {
        }
    }
}
