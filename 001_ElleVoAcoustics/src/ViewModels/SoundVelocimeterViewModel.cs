using ElleVo.Acoustics.Models;

namespace ElleVo.Acoustics.ViewModels
{
    /// <summary>
    /// Wraps a sound velocimeter that may be null; every value then shows "--".
    /// </summary>
    public class SoundVelocimeterViewModel
    {
        private SoundVelocimeter soundVelocimeter;

        public SoundVelocimeterViewModel(SoundVelocimeter soundVelocimeter)
        {
            this.soundVelocimeter = soundVelocimeter;
        }

        public bool HasSensor => soundVelocimeter != null;

        public string Min => HasSensor ? soundVelocimeter.Min.ToString() : "--";

        public string Max => HasSensor ? soundVelocimeter.Max.ToString() : "--";

        public string Accuracy => HasSensor ? soundVelocimeter.Accuracy.ToString() : "--";
    }
}
