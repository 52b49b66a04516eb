/*
 * Parses the reply to a set-convergence command back into an Angle.
 */
namespace ElleVo.Acoustics.IO.RangerControl
{
    using System;
    using System.Globalization;

    using ElleVo.Common;
    using ElleVo.Common.Units;

    public class SetConvergenceResponse : RangerResponse
    {
        public SetConvergenceResponse(string response, TimeSpan systemTime) : base(response, systemTime)
        {
            // For "Application,Set,Convergence=-0.5\r" index 2 holds "Convergence=-0.5", read as
            // -0.5 degrees. Unlike the query reply, this parse does not accept thousands
            // separators.
            string[] values = response.Split(new char[] { ',', '\r' });
            if (values.Length > 3)
            {
                string[] keyValue = values[2].Split(new char[] { '=' });
                if (keyValue.Length > 1 && keyValue[0] == "Convergence")
                {
                    double val;
                    if (double.TryParse(keyValue[1], NumberStyles.Float, CultureInfo.InvariantCulture, out val))
                    {
                        this.Convergence = Angle.FromDegrees(val);
                    }

                    // Ok is set once the key matches, even when the value fails to parse.
                    this.ResponeState = ResponeState.Ok;
                }
            }
        }

        public Angle Convergence { get; protected set; }
    }    
}
