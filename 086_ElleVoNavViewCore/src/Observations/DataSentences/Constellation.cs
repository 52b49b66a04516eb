/*
 * Satellite systems GPS, GLONASS and BEIDOU, valued 0 to 2.
 */
namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public enum Constellation
    {
        GPS,
        GLONASS,
        BEIDOU
    }
}
