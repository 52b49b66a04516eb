/*
 * Parses the reply to a set-sound-velocity command back into a Speed.
 */
namespace ElleVo.Acoustics.IO.RangerControl
{
    using System;
    using System.Globalization;

    using ElleVo.Common;
    using ElleVo.Common.Units;

    public class SetSoundVelocityResponse : RangerResponse
    {
        public SetSoundVelocityResponse(string response, TimeSpan systemTime) : base(response, systemTime)
        {
            // For "Application,Set,SoundVelocity=1500\r" index 2 holds "SoundVelocity=1500",
            // giving 1500 m/s. Only NumberStyles.Float is allowed, so thousands separators fail to
            // parse.
            string[] values = response.Split(new char[] { ',', '\r' });
            if (values.Length > 3)
            {
                string[] keyValue = values[2].Split(new char[] { '=' });
                if (keyValue.Length > 1 && keyValue[0] == "SoundVelocity")
                {
                    double val;
                    if (double.TryParse(keyValue[1], NumberStyles.Float, CultureInfo.InvariantCulture, out val))
                    {
                        this.Velocity = Speed.FromMetersPerSecond(val);
                    }

                    // Ok is set once the key matches, even when Velocity keeps its default because
                    // parsing failed.
                    this.ResponeState = ResponeState.Ok;
                }
            }
        }

        public Speed Velocity { get; protected set; }
    }    
}
