/*
 * Builds the command that sets the sound velocity in metres per second with invariant culture, so
 * 1500 m/s gives "Application,Set,SoundVelocity=1500". SetSoundVelocityResponse parses the reply.
 */
using ElleVo.Common;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using System.Globalization;

namespace ElleVo.Acoustics.IO.RangerControl
{
    public class SetSoundVelocity : RangerRequest
    {
        public SetSoundVelocity(Speed velocity)
        {
            Velocity = velocity;
        }

        public override string Description
        {
            get { return "Set sound velocity"; }
        }

        private Speed Velocity { get; set; }

        public override string GetRequestString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Application,Set,SoundVelocity={0}", Velocity.MetresPerSecond);
        }
    }
}
