/*
 * Four settable brushes, for chart and control background and foreground, that callers can read
 * and replace.
 */
using System.Windows.Media;

namespace ElleVo.Common.Charts
{
    public interface IPrintableChart
    {
        Brush ChartBackground { get; set; }
        Brush ChartForeground { get; set; }
        Brush Background { get; set; }
        Brush Foreground { get; set; }
    }
}
