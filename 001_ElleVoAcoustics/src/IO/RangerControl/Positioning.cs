/*
 * Builds the request that turns positioning on or off, sent as "Application,Positioning=on" or
 * "=off" according to the flag given at construction. PositioningResponse parses the reply.
 */
using ElleVo.Common;
using ElleVo.Common.Time;

namespace ElleVo.Acoustics.IO.RangerControl
{
    public class Positioning : RangerRequest
    {
        public Positioning(bool isOn)
        {
            this.IsOn = isOn;
        }

        public override string Description
        {
            get { return "Positioning"; }
        }

        private bool IsOn { get; set; }

        public override string GetRequestString()
        {
            return string.Format("Application,Positioning={0}", (IsOn) ? "on" : "off");
        }
    }
}
