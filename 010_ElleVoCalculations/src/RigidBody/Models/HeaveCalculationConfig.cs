namespace ElleVo.Calculations.RigidBody.Models
{
    /// <summary>
    /// The heave sensors of a rigid body, in priority order.
    /// </summary>
    public class HeaveCalculationConfig : SensorCalculationConfig<HeaveSensorConfig>
    {
        public HeaveCalculationConfig()
        {
        }

        public HeaveCalculationConfig(HeaveCalculationConfig other)
            : base(other, i => new HeaveSensorConfig(i))
        {
        }
    }
}
