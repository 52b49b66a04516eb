/*
 * Parses the reply to a track-radius command back into a Length in metres.
 */
namespace ElleVo.Acoustics.IO.RangerControl
{
    using System;
    using System.Globalization;

    using ElleVo.Common;
    using ElleVo.Common.Units;

    public class SetTrackRadiusResponse : RangerResponse
    {
        public SetTrackRadiusResponse(string response, TimeSpan systemTime) : base(response, systemTime)
        {
            // The pair sits at index 1 here, not 2, because the text has no Set segment.
            // "Application,TrackRadius=50\r" splits into three fields and gives 50 m.
            string[] values = response.Split(new char[] { ',', '\r' });
            if (values.Length > 2)
            {
                string[] keyValue = values[1].Split(new char[] { '=' });
                if (keyValue.Length > 1 && keyValue[0] == "TrackRadius")
                {
                    double val;
                    if (double.TryParse(keyValue[1], NumberStyles.Float, CultureInfo.InvariantCulture, out val))
                    {
                        this.Radius = Length.FromMetres(val);
                    }

                    // Ok follows a key match even if the number fails to parse.
                    this.ResponeState = ResponeState.Ok;
                }
            }
        }

        public Length Radius { get; protected set; }
    }    
}
