/*
 * Bundles settable position, elevation, USBL, heading and pitch/roll observations into one record,
 * each read and written on its own.
 */
namespace ElleVo.NavViewCore.Observations
{
    public interface IUsblCalData
    {
        Geographic2DObservation PositionObservation { get; set; }
        ElevationObservation ElevationObservation { get; set; }
        UsblObservation UsblObservation { get; set; }
        HeadingObservation HeadingObservation { get; set; }
        PitchRollObservation PitchRollObservation { get; set; }
    }
}
