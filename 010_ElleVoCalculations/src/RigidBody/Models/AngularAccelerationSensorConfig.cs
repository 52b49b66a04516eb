namespace ElleVo.Calculations.RigidBody.Models
{
    /// <summary>
    /// An angular acceleration sensor of a rigid body.
    /// </summary>
    public class AngularAccelerationSensorConfig : SensorConfig
    {
        public AngularAccelerationSensorConfig()
        {
        }

        public AngularAccelerationSensorConfig(AngularAccelerationSensorConfig other)
            : base(other)
        {
        }
    }
}
