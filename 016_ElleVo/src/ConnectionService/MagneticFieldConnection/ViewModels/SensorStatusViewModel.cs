/*
 * Caliburn screen that keeps a reference to a magnetic field sensor given at construction and
 * exposes nothing else.
 */
using Caliburn.Micro;
using ElleVo.ConnectionService.MagneticFieldConnection.Models;

namespace ElleVo.ConnectionService.MagneticFieldConnection.ViewModels
{
    internal class SensorStatusViewModel : Screen
    {
        private readonly IMagneticFieldSensor _magneticFieldSensor;

        public SensorStatusViewModel(IMagneticFieldSensor magneticFieldSensor)
        {
            _magneticFieldSensor = magneticFieldSensor;
        }
    }
}
