/*
 * Builds the request that switches the device's remote control on or off. The flag fixed at
 * construction picks between "Application,Control=on" and "Application,Control=off", and the
 * factory routes the reply to ActivateRemoteControlResponse.
 */
using ElleVo.Common;
using ElleVo.Common.Time;

namespace ElleVo.Acoustics.IO.RangerControl
{
    public class ActivateRemoteControl : RangerRequest
    {        
        public ActivateRemoteControl(bool isOn)
        {
            this.IsOn = isOn;
        }

        public override string Description
        {
            get { return "Remote control"; }
        }

        private bool IsOn { get; set; }
        
        public override string GetRequestString()
        {
            return string.Format("Application,Control={0}", (IsOn) ? "on" : "off");
        }
    }
}
