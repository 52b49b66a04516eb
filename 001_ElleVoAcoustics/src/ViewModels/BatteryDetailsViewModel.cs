/*
 * Turns battery readings into display strings. Voltage, current and temperature gain the suffixes
 * " V", " mA" and " °C", number, type and capacity use plain ToString, and the two flags become
 * "True" or "False". The constructor does not check for null, so a null argument fails only when
 * the first getter runs.
 */
using System.ComponentModel;
using ElleVo.Acoustics.Models;

namespace ElleVo.Acoustics.ViewModels
{
    [DisplayName("Battery Details")]
    public class BatteryDetailsViewModel
    {
        private BatteryDetails batteryDetails;

        public BatteryDetailsViewModel(BatteryDetails batteryDetails)
        {
            this.batteryDetails = batteryDetails;
        }

        public string Number
        {
            get { return batteryDetails.Number.ToString(); }
        }

        public string Type
        {
            get { return batteryDetails.Type.ToString(); }
        }

        public string Voltage
        {
            // For example, a Voltage whose ToString gives "12.5" displays as "12.5 V". The number
            // text follows ToString's formatting for the value's type.
            get { return batteryDetails.Voltage.ToString() + " V"; }
        }

        public string Capacity
        {
            get { return batteryDetails.Capacity.ToString(); }
        }

        public string Current
        {
            get { return batteryDetails.Current.ToString() + " mA"; }
        }

        public string Temperature
        {
            get { return batteryDetails.Temperature.ToString() + " °C"; }
        }

        public string Disconnected
        {
            get
            {
                // Yields one of two fixed literals taken from the IsDisconnected flag.
                if (batteryDetails.IsDisconnected)
                {
                    return "True";
                }
                else
                {
                    return "False";
                }
            }
        }

        public string Charging
        {
            get
            {
                // Same fixed-literal mapping as Disconnected, driven by IsCharging.
                if (batteryDetails.IsCharging)
                {
                    return "True";
                }
                else
                {
                    return "False";
                }
            }
        }
    }
}
