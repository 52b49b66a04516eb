/*
 * Names six output frames, from Beam valued 0 through Earth valued 5.
 */
namespace ElleVo.IO.TrdiPD4.Models
{
    internal enum OutputCoordinateSystem
    {
        Beam,
        Instrument,
        UnleveledShip,
        LeveledShip,
        UnleveledEarth,
        Earth,
    }
}
