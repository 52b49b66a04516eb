/*
 * Carries the outcome of one beacon fix: the beacon's sensor, the USBL observation behind it, and
 * the beacon and hydrophone position and elevation observations.
 */
using ElleVo.Acoustics.Interfaces;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Usbl.Models
{
    class UsblCalculationResult
    {
        public UsblCalculationResult( IUsblSensor sensor )
        {
            UsblSensor = sensor;
        }

        public IUsblSensor UsblSensor { get; }
        public string Code => UsblSensor.Code;
        public UsblObservation UsblObservation { get; set; }
        public Geographic2DObservation BeaconGeographic2DObservation { get; set; }
        public ElevationObservation BeaconElevationObservation { get; set; }
        public Geographic2DObservation HydrophoneGeographic2DObservation { get; set; }
        public ElevationObservation HydrophoneElevationObservation { get; set; }

        public override int GetHashCode()
        {
            // The hash is keyed on the sensor's Code, so all results for one beacon share a hash
            // value. A null sensor hashes to 0, while Code itself would throw in that case.
            if (UsblSensor == null)
            {
                return 0;
            }

            return UsblSensor.Code.GetHashCode();
        }
    }
}
