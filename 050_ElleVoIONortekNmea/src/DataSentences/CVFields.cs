/*
 * Names each field position of a CV sentence in order. Compared with C1, it adds a second vertical
 * velocity, speed, direction and an amplitude-units field before the amplitudes.
 */
namespace ElleVo.IO.NortekNmea.DataSentences
{
    public enum CVFields
    {
        Header,
        Date,
        Time,
        CellNumber,
        CellPosition,
        VelEast,
        VelNorth,
        VelUp,
        VelUp2,
        Speed,
        Direction,
        AmpUnits,
        Amp1,
        Amp2,
        Amp3,
        Amp4,
        Cor1,
        Cor2,
        Cor3,
        Cor4
    }
}
