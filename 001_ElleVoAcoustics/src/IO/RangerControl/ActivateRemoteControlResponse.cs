/*
 * Parses the reply to a remote-control request into an on/off flag.
 */
namespace ElleVo.Acoustics.IO.RangerControl
{
    using System;

    using ElleVo.Common;

    public class ActivateRemoteControlResponse : RangerResponse
    {
        public ActivateRemoteControlResponse(string response, TimeSpan systemTime) : base(response, systemTime)
        {
            // For "Application,Control=on\r" the split yields "Application", "Control=on" and an
            // empty entry, so the pair sits at index 1.
            string[] values = response.Split(new char[] {',' , '\r'});
            if (values.Length > 2)
            {
                string[] keyValue = values[1].Split(new char[] {'='});
                if (keyValue[0].Length > 1 && keyValue[0] == "Control")
                {
                    // Any value other than exactly "on" reads as off.
                    if (keyValue[1] == "on")
                        this.IsOn = true;
                    else
                        this.IsOn = false;

                    // This line is reached only when the Control key matched. Otherwise
                    // ResponeState keeps its default.
                    this.ResponeState = ResponeState.Ok;
                }
            }
        }

        public bool IsOn { get; protected set; }
    }
}
