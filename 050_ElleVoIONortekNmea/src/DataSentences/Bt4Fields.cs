/*
 * Names the field positions of a BT4 sentence, in order, starting with its header.
 */
namespace ElleVo.IO.NortekNmea.DataSentences
{
    public enum Bt4Fields
    {
        Header,
        DT1,
        DT2,
        SpeedOverGround,
        Direction,
        FigureOfMerit,
        DistanceToBottom
    }
}
