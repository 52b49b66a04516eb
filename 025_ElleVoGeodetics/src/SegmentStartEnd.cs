/*
 * Marks a position within a segment: first, middle or last.
 */
namespace ElleVo.Geodetics
{
    public enum SegmentStartEnd
    {
        FIRST = 0,
        MID = 1,
        LAST = 2,
    }
}
