/*
 * Describes a service that records real-time sound velocity at a set interval, location and depth.
 * Recording is switched through IsRecording or the Start and Stop methods, and the service exposes
 * the current velocity, its sigma and the selected global source.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.Acoustics.Models
{
    public interface IRealTimeSoundVelocityProfileService
    {
        bool IsRecording { get; set; }
        void StartRecordingRealTime();
        void StopRecordingRealTime();
        TimeSpan RecordingInteval {get; set; }
        Geographic2D RecordingLocation { get; set; }
        Length RecordingDepth { get; set; }
        Speed SigmaRealTimeSoundVelocity { get; set; }
        Speed RealTimeSoundVelocity { get; set; }
        SoundVelocitySourceOptions SelectedGlobalSoundVelocitySource { get; set; }
        VelocimeterController VelocimeterController { get; }
    }
}
