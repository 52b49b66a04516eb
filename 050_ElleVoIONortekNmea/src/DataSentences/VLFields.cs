/*
 * Field positions of a VL sentence, used as array indexes by VLHelpers.
 */
namespace ElleVo.IO.NortekNmea.DataSentences
{
    public enum VLFields
    {
        Header,
        Date,
        Time,
        LayerNumber,
        LayerPosition,
        VelocityEast,
        VelocityNorth,
        VelocityUp,
        VelocityUp2,
        Speed,
        Direction
    }
}
