namespace ElleVo.Calculations.RigidBody.Models
{
    /// <summary>
    /// The position sensors of a rigid body, in priority order.
    /// </summary>
    public class Geographic2DCalculationConfig : SensorCalculationConfig<Geographic2DSensorConfig>
    {
        public Geographic2DCalculationConfig()
        {
        }

        public Geographic2DCalculationConfig(Geographic2DCalculationConfig other)
            : base(other, i => new Geographic2DSensorConfig(i))
        {
        }
    }
}
