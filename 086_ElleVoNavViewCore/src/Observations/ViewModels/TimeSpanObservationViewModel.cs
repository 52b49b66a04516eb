/*
 * Shows a time span observation as one string in the grid's "Properties" category. Update adopts
 * the incoming observation only when it is a TimeSpanObservation and ignores any other type.
 */
using System.ComponentModel;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Time Span")]
    public class TimeSpanObservationViewModel : ObservationViewModel
    {
        public TimeSpanObservationViewModel(TimeSpanObservation observation)
            : base(observation)
        {
        }

        private TimeSpanObservation TimeSpanObservation { get { return Observation as TimeSpanObservation; } }


        /// <summary>
        /// The "g" format is the culture-sensitive short form, which shows days and fractions only
        /// when they are nonzero; for example, 1 h 2 min 3 s shows as "1:02:03".
        /// </summary>
        [Category("Properties")]
        [DisplayName("Time Span")]
        public string TimeSpan { get { return TimeSpanObservation.Value.ToString("g"); } }

        public override void Update(Observation observation)
        {
            if (observation is TimeSpanObservation timeSpanObs)
            {
                Observation = timeSpanObs;
            }
        }
    }

}
