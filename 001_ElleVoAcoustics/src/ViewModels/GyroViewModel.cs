/*
 * Presents an optional Gyro as display strings: when the wrapped gyro is null, HasSensor is false
 * and every value property returns "--" instead of dereferencing it.
 */
using ElleVo.Acoustics.Models;

namespace ElleVo.Acoustics.ViewModels
{
    public class GyroViewModel
    {
        private Gyro gyro;

        public GyroViewModel(Gyro gyro)
        {
            this.gyro = gyro;
        }

        public bool HasSensor => gyro != null;

        public string PitchRollMin => (HasSensor ? gyro.PitchRollMin.ToString() : "--");

        public string PitchRollMax => (HasSensor ? gyro.PitchRollMax.ToString() : "--");

        public string PitchRollAccuracy => (HasSensor ? gyro.PitchRollAccuracy.ToString() : "--");

        public string HeadingAccuracy => (HasSensor ? gyro.HeadingAccuracy.ToString() : "--");
    }
}
