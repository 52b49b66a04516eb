/*
 * Supplies geographic 2D position observations for a rigid body by binding the generic provider to
 * the body state's Geo2D data source and building one Geographic2DSource per configured sensor. A
 * null config is ignored, leaving the current sensors and Config as they were.
 */
using System.ComponentModel.Composition;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.Models
{
    public class Geographic2DCalculation : ObservationProvider<Geographic2DSource, Geographic2DObservation, Geographic2DSensorConfig>
    {
        public Geographic2DCalculation(RigidBodyCalculation rigidBodyCalculation) 
            :base(rigidBodyCalculation, rigidBodyCalculation.BodyStateDataSource.Geo2DDataSource)

        {
        }

        public override string Name => "Geographic 2D";
        public Geographic2DCalculationConfig Config { get; private set; }

        public void UpdateConfig(Geographic2DCalculationConfig config)
        {
            if (config == null) 
                return;
            // Sensors are rebuilt before the new config is stored, so Config still holds the
            // previous value while the sources are created.
            ApplyConfig(config);
            Config = config;
        }

        private void ApplyConfig(Geographic2DCalculationConfig config)
        {
            // The lambda gives the base class a way to build a source for each sensor config.
            UpdateSensorConfig(config.Sensors, sensorConfig => new Geographic2DSource(RigidBodyCalculation, sensorConfig));
        }

        protected override void OnObservationAccepted(CorrectedObservation<Geographic2DObservation> observation)
        {
            base.OnObservationAccepted(observation);
        }
    }
}
