/*
 * Parses the reply to a positioning request into an on/off flag.
 */
namespace ElleVo.Acoustics.IO.RangerControl
{
    using System;

    using ElleVo.Common;

    public class PositioningResponse : RangerResponse
    {
        public PositioningResponse(string response, TimeSpan systemTime) : base(response, systemTime)
        {
            // For "Application,Positioning=off\r" the split yields three fields, the pair sits at
            // index 1, and IsOn becomes false. Any value other than exactly "on" reads as off.
            string[] values = response.Split(new char[] { ',' , '\r' });
            if (values.Length > 2)
            {
                string[] keyValue = values[1].Split(new char[] { '=' });
                if (keyValue[0].Length > 1 && keyValue[0] == "Positioning")
                {
                    if (keyValue[1] == "on")
                        this.IsOn = true;
                    else
                        this.IsOn = false;

                    this.ResponeState = ResponeState.Ok;
                }
            }
        }

        public bool IsOn { get; protected set; }
    }    
}
