namespace ElleVo.Calculations.RigidBody.Models
{
    /// <summary>
    /// The pitch and roll sensors of a rigid body, in priority order.
    /// </summary>
    public class PitchRollCalculationConfig : SensorCalculationConfig<PitchRollSensorConfig>
    {
        public PitchRollCalculationConfig()
        {
        }

        public PitchRollCalculationConfig(PitchRollCalculationConfig other)
            : base(other, i => new PitchRollSensorConfig(i))
        {
        }
    }
}
