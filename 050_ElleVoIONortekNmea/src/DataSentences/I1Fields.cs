/*
 * Field positions of an I1 sentence; NmeaI1 casts each member to int to index the split array.
 */
namespace ElleVo.IO.NortekNmea.DataSentences
{
    public enum I1Fields
    {
        Header,
        InstrumentType,
        HeadId,
        NumberOfBeams,
        NumberOfCells,
        BlankingDistance,
        CellSize,
        CoordinateSystem
    }
}
