namespace ElleVo.Calculations.RigidBody.Models
{
    /// <summary>
    /// The elevation sensors of a rigid body, in priority order.
    /// </summary>
    public class ElevationCalculationConfig : SensorCalculationConfig<ElevationSensorConfig>
    {
        public ElevationCalculationConfig()
        {
        }

        public ElevationCalculationConfig(ElevationCalculationConfig other)
            : base(other, i => new ElevationSensorConfig(i))
        {
        }
    }
}
