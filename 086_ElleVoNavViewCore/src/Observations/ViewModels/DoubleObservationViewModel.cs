/*
 * Shows a double observation's value in the grid. Value casts Observation on every read, so an
 * observation of another type makes the read throw.
 */
using System.ComponentModel;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Double")]
    public class DoubleObservationViewModel : ObservationViewModel
    {
        public DoubleObservationViewModel(DoubleObservation observation)
            : base(observation)
        {
        }

        [Category("Properties")]
        [DisplayName("Value")]
        public double Value { get { return (Observation as DoubleObservation).Value; } }
    }

}
