using ElleVo.Acoustics.Models;

namespace ElleVo.Acoustics.ViewModels
{
    /// <summary>
    /// Wraps a pressure sensor that may be null; every value then shows "--".
    /// </summary>
    public class PressureSensorViewModel
    {
        private PressureSensor pressureSensor;

        public PressureSensorViewModel(PressureSensor pressureSensor)
        {
            this.pressureSensor = pressureSensor;
        }

        public bool HasSensor => pressureSensor != null;

        public string Type => HasSensor == false ? "--" : pressureSensor.Type;

        public string Max => HasSensor == false ? "--" : pressureSensor.Max.ToString();

        public string Accuracy => HasSensor == false ? "--" : $"{pressureSensor.Accuracy} dbar";
    }
}
