/*
 * Lists the two chart display modes: Tilt and Level.
 */
namespace ElleVo.QcWidgets.Models;

internal enum ChartDisplayType
{
    Tilt,
    Level
}
