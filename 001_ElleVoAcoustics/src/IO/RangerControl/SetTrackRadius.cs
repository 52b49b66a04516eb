/*
 * Builds the command that sets the track radius in metres with invariant culture, so a 50 m radius
 * gives "Application,TrackRadius=50". Unlike the other setters, this command has no Set segment.
 */
using ElleVo.Common;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using System.Globalization;

namespace ElleVo.Acoustics.IO.RangerControl
{
    public class SetTrackRadius : RangerRequest
    {
        public SetTrackRadius(Length radius)
        {
            Radius = radius;
        }

        public override string Description
        {
            get { return "Set Track Radius"; }
        }

        private Length Radius { get; set; }
        
        public override string GetRequestString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Application,TrackRadius={0}", Radius.Metres);
        }
    }
}
