/*
 * Orientation references valued 0 to 2, not the letters in their comments.
 */
namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public enum SsbOrientation
    {
        VesselHeading, // = 'V'
        North,         // = 'N'
        East,          // = 'E'
    }
}
