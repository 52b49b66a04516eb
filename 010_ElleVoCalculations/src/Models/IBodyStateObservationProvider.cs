/*
 * A source of body-state observations identified through IUniqueName, with one provider each for
 * position, elevation, heading, pitch-roll and horizontal velocity.
 */
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models
{

    public interface IBodyStateObservationProvider: IUniqueName
    {
        ObservationProvider<Geographic2DObservation> Geographic2DDataProvider {get;}
        ObservationProvider<ElevationObservation> ElevationDataProvider { get; }

        ObservationProvider<HeadingObservation> HeadingDataProvider { get; }
        ObservationProvider<PitchRollObservation> PitchRollDataProvider { get; }
        ObservationProvider<VelocityHorizontalObservation> VelocityHorizontalDataProvider { get; }
    }
}
