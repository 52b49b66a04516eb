/*
 * Two coordinate entry modes, grid or geographic, with Grid as the default value of zero.
 */
namespace ElleVo.Common.Coordinates
{
    public enum CoordinateEntryFormat
    {
        Grid,
        Geographic
    }
}
