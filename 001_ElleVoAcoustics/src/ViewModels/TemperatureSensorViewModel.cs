/*
 * Formats the range and accuracy of a temperature sensor for display. The sensor may be absent:
 * each text property shows "--" when no sensor was given, and otherwise the value followed by °C.
 */
using ElleVo.Acoustics.Models;

namespace ElleVo.Acoustics.ViewModels
{
    public class TemperatureSensorViewModel
    {
        private TemperatureSensor temperatureSensor;

        public TemperatureSensorViewModel(TemperatureSensor temperatureSensor)
        {
            this.temperatureSensor = temperatureSensor;
        }

        public bool HasSensor => temperatureSensor != null;

        public string Min => HasSensor == false ? "--" : $"{temperatureSensor.Min} °C";

        public string Max => HasSensor == false ? "--" : $"{temperatureSensor.Max} °C";

        public string Accuracy => HasSensor == false ? "--" : $"{temperatureSensor.Accuracy} °C";
    }
}
