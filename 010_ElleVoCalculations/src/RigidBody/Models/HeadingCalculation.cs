/*
 * Manages the heading sensors that feed the body state's heading data source, with one
 * HeadingSource per configured sensor. UpdateConfig ignores a null config. Otherwise it rebuilds
 * the sensors through the base UpdateSensorConfig and a factory, and stores the config only after
 * that succeeds.
 */
using ElleVo.NavViewCore.Observations;
namespace ElleVo.Calculations.RigidBody.Models;

public class HeadingCalculation : ObservationProvider<HeadingSource, HeadingObservation, HeadingSensorConfig>
{
    public HeadingCalculation(RigidBodyCalculation rigidBodyCalculation) : base(rigidBodyCalculation,
        rigidBodyCalculation.BodyStateDataSource.HeadingDataSource)
    {
    }

    public override string Name => "Heading";

    public HeadingCalculationConfig Config { get; private set; }

    public void UpdateConfig(HeadingCalculationConfig config)
    {
        if (config == null)
        {
            return;
        }

        ApplyConfig(config);

        // Config is stored last, so an exception while applying the sensors leaves the previous
        // config in place.
        Config = config;
    }

    private void ApplyConfig(HeadingCalculationConfig config)
    {
        UpdateSensorConfig(config.Sensors, sensorConfig => new HeadingSource(RigidBodyCalculation, sensorConfig));
    }
}
