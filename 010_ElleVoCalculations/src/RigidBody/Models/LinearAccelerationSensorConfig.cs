namespace ElleVo.Calculations.RigidBody.Models
{
    /// <summary>
    /// A linear acceleration sensor of a rigid body.
    /// </summary>
    public class LinearAccelerationSensorConfig : SensorConfig
    {
        public LinearAccelerationSensorConfig()
        {
        }

        public LinearAccelerationSensorConfig(LinearAccelerationSensorConfig other)
            : base(other)
        {
        }
    }
}
