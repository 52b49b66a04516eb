/*
 * Names each field position of a C1 sentence in order: header at zero, then date, time, cell,
 * three velocities and per-beam amplitude and correlation.
 */
using ElleVo.IO.NmeaInput;

namespace ElleVo.IO.NortekNmea.DataSentences
{
    public enum C1Fields
    {
        Header,
        Date,
        Time,
        CellNumber,
        CellPosition,
        VelEast,
        VelNorth,
        VelUp,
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
