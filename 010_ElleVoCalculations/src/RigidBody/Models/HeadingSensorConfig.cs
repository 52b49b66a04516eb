namespace ElleVo.Calculations.RigidBody.Models
{
    /// <summary>
    /// A heading sensor of a rigid body.
    /// </summary>
    public class HeadingSensorConfig : SensorConfig
    {
        public HeadingSensorConfig()
        {
        }

        public HeadingSensorConfig(HeadingSensorConfig other)
            : base(other)
        {
        }
    }
}
