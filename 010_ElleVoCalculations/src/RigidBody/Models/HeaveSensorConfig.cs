namespace ElleVo.Calculations.RigidBody.Models
{
    /// <summary>
    /// A heave sensor of a rigid body.
    /// </summary>
    public class HeaveSensorConfig : SensorConfig
    {
        public HeaveSensorConfig()
        {
        }

        public HeaveSensorConfig(HeaveSensorConfig other)
            : base(other)
        {
        }
    }
}
