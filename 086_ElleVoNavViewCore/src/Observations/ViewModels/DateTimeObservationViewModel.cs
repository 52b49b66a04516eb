/*
 * Shows a date-time observation as one string in the grid's "Properties" category. Update adopts
 * the incoming observation only when it is a DateTimeObservation and ignores any other type.
 */
using System.ComponentModel;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Date Time")]
    public class DateTimeObservationViewModel : ObservationViewModel
    {
        public DateTimeObservationViewModel(DateTimeObservation observation)
            : base(observation)
        {
        }

        private DateTimeObservation DateTimeObservation { get { return Observation as DateTimeObservation; } }


        /// <summary>
        /// The "g" format is the current culture's short date plus short time, so seconds are not
        /// shown.
        /// </summary>
        [Category("Properties")]
        [DisplayName("Date Time")]
        public string DateTime { get { return DateTimeObservation.Value.ToString("g"); } }

        public override void Update(Observation observation)
        {
            if (observation is DateTimeObservation dateTimeObs)
            {
                Observation = dateTimeObs;
            }
        }
    }

}
