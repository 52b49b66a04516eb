namespace ElleVo.Calculations.RigidBody.Models
{
    /// <summary>
    /// The heading sensors of a rigid body, in priority order.
    /// </summary>
    public class HeadingCalculationConfig : SensorCalculationConfig<HeadingSensorConfig>
    {
        public HeadingCalculationConfig()
        {
        }

        public HeadingCalculationConfig(HeadingCalculationConfig other)
            : base(other, i => new HeadingSensorConfig(i))
        {
        }
    }
}
