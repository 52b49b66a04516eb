/*
 * Shows a string observation's value in the grid. The null-conditional cast makes an observation
 * of another type show a null value instead of throwing.
 */
using System.ComponentModel;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("String")]
    public class StringObservationViewModel : ObservationViewModel
    {
        public StringObservationViewModel(StringObservation observation)
            : base(observation)
        {
        }

        [Category("Properties")]
        [DisplayName("Value")]
        public string Value { get { return (Observation as StringObservation)?.Value; } }
    }

}
