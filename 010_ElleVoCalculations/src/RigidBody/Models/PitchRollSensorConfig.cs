namespace ElleVo.Calculations.RigidBody.Models
{
    /// <summary>
    /// A pitch and roll sensor of a rigid body.
    /// </summary>
    public class PitchRollSensorConfig : SensorConfig
    {
        public PitchRollSensorConfig()
        {
        }

        public PitchRollSensorConfig(PitchRollSensorConfig other)
            : base(other)
        {
        }
    }
}
