/*
 * Declares a sink for extra sensor observations: each kind of data has its own publish method with
 * no return value, so callers get no sign of whether an observation was taken.
 */
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Acoustics.Interfaces
{
    public interface ISsbAdditionInfo
    {
        void PublishAdditionalCompassData(HeadingObservation observation);
        
        void PublishAdditionalHeadingData(HeadingObservation observation);

        /// <summary>
        /// Pitch-roll and inclination take the same observation type, as do compass and heading, so
        /// only the method chosen tells them apart.
        /// </summary>
        void PublishAdditionalPitchRollData(PitchRollObservation observation);

        void PublishAdditionalInclinationData(PitchRollObservation observation);

        void PublishAdditionalElevationData(ElevationObservation observation);

        void PublishAdditionalTemperatureData(TemperatureObservation observation);

        void PublishAdditionalPressureData(PressureObservation observation);

        void PublishAdditionalTimeSpansData(TimeSpanObservation observation);

        void PublishAdditionalVelocityHorizontalData(VelocityHorizontalObservation observation);
    }
}
