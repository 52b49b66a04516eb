/*
 * Selects whether a coordinate operation runs forward or in reverse.
 */
namespace ElleVo.Geodetics
{
    public enum CoordinateOperationDirection
    {
        Forward = 0,
        Reverse = 1
    }
}
