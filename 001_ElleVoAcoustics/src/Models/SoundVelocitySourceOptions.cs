/*
 * Lists the sound velocity sources; Default is zero, the enum's default.
 */
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Common.Units;

namespace ElleVo.Acoustics.Models
{
    public enum SoundVelocitySourceOptions
    {
        Default,

        RealTime,

        Profile
    }
}
