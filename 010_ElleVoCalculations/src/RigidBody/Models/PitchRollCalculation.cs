/*
 * Provides the pitch-and-roll input of a rigid body calculation, feeding the body state's
 * pitch-roll data source. Each config update stores the config and rebuilds the sensor sources,
 * one PitchRollSource per configured sensor.
 */
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.Models
{
    public class PitchRollCalculation : ObservationProvider<PitchRollSource, PitchRollObservation, PitchRollSensorConfig>
    {
        public PitchRollCalculation(RigidBodyCalculation rigidBodyCalculation) : base(rigidBodyCalculation, rigidBodyCalculation.BodyStateDataSource.PitchRollDataSource)
        {
        }

        public override string Name => "Pitch-Roll";

        public PitchRollCalculationConfig Config { get; private set; }

        public void UpdateConfig(PitchRollCalculationConfig config)
        {
            Config = config;
            UpdateSensorConfig(config.Sensors, (sensorConfig) => new PitchRollSource(RigidBodyCalculation, sensorConfig));
        }
    }
}
