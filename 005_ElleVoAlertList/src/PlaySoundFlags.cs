using System;

namespace ElleVo.AlertList
{
    /// <summary>
    /// Flags of winmm's PlaySound (the SND_* values of mmsystem.h).
    /// </summary>
    [Flags]
    internal enum PlaySoundFlags : uint
    {
        /// <summary>SND_ASYNC: return at once and play in the background.</summary>
        SND_ASYNC = 0x0001,
        /// <summary>SND_NODEFAULT: stay silent instead of playing the default sound when the sound is not found.</summary>
        SND_NODEFAULT = 0x0002,
        /// <summary>SND_SENTRY: trigger a SoundSentry visual event with the sound.</summary>
        Sentry = 0x00080000,
        /// <summary>SND_SYSTEM: play as a system notification sound, at the system volume.</summary>
        System = 0x00200000
    }
}
