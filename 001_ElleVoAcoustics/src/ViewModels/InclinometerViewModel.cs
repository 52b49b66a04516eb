/*
 * Wraps an optional Inclinometer for display: when it is null, HasSensor is false and Min, Max and
 * Accuracy each show "--".
 */
using ElleVo.Acoustics.Models;

namespace ElleVo.Acoustics.ViewModels
{
    public class InclinometerViewModel
    {
        private Inclinometer inclinometer;

        public InclinometerViewModel(Inclinometer inclinometer)
        {
            this.inclinometer = inclinometer;
        }

        public bool HasSensor => inclinometer != null;

        public string Min => (HasSensor ? inclinometer.Min.ToString() : "--");

        public string Max => (HasSensor ? inclinometer.Max.ToString() : "--");

        public string Accuracy => (HasSensor ? inclinometer.Accuracy.ToString() : "--");
    }
}
