/*
 * Manages the heave sensors that feed the body state's heave data source. UpdateConfig rebuilds
 * one HeaveSource per configured sensor through the base UpdateSensorConfig and then stores the
 * config.
 */
using ElleVo.NavViewCore.Observations;
namespace ElleVo.Calculations.RigidBody.Models;

public class HeaveCalculation : ObservationProvider<HeaveSource, HeaveObservation, HeaveSensorConfig>
{
    public HeaveCalculation(RigidBodyCalculation rigidBodyCalculation) : base(rigidBodyCalculation,
        rigidBodyCalculation.BodyStateDataSource.HeaveDataSource)
    {
    }

    public override string Name => "Heave";

    public HeaveCalculationConfig Config { get; private set; }

    public void UpdateConfig(HeaveCalculationConfig config)
    {
        // There is no null check here, so config must be non-null; its Sensors are read before
        // Config is assigned.
        UpdateSensorConfig(config.Sensors, sensorConfig => new HeaveSource(RigidBodyCalculation, sensorConfig));

        Config = config;
    }
}
