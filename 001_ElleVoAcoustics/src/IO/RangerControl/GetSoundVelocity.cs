/*
 * Builds the fixed, parameter-free "Application,Get,SoundVelocity" query. GetSoundVelocityResponse
 * parses its reply into a Speed.
 */
using ElleVo.Common;
using ElleVo.Common.Time;

namespace ElleVo.Acoustics.IO.RangerControl
{
    public class GetSoundVelocity : RangerRequest
    {
        public GetSoundVelocity()
        {
            ;
        }

        public override string Description
        {
            get { return "Get sound velocity"; }
        }

        public override string GetRequestString()
        {
            return "Application,Get,SoundVelocity";
        }
    }    
}
