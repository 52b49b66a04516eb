/*
 * Presents a TemperatureObservation's temperature and its sigma as Temperature unit values in the
 * "Properties" group, with the sigma labelled "Sigma".
 */
using System.ComponentModel;
using ElleVo.Common.Units;
namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Temperature")]
    public class TemperatureObservationViewModel : ObservationViewModel
    {
        public TemperatureObservationViewModel(TemperatureObservation observation)
            : base(observation)
        {
        }

        /// <summary>
        /// Returns null if the held observation is of another type, and then both properties below
        /// throw NullReferenceException.
        /// </summary>
        private TemperatureObservation TemperatureObservation =>
            observation as TemperatureObservation;

        [Category("Properties")]
        [DisplayName("Temperature")]
        public Temperature Temperature => TemperatureObservation.Temperature;

        [Category("Properties")]
        [DisplayName("Sigma")]
        public Temperature SigmaTemperature => TemperatureObservation.SigmaTemperature;

        /// <summary>
        /// Null and non-temperature observations leave the current one in place.
        /// </summary>
        public override void Update(Observation observation)
        {
            if (observation is TemperatureObservation tempObs)
            {
                this.Observation = tempObs;
            }
        }
    }
}
