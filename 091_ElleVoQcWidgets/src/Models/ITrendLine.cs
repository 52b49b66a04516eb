/*
 * Settings for a trend line drawn with a series: its type, colour, thickness, period and Z-index
 * drawing order.
 */
using ElleVo.Common.Charts.ViewModels;
using System.Windows.Media;

namespace ElleVo.QcWidgets.Models
{
    interface ITrendLine
    {
        TrendLineTypeCommon TrendLineType { get; set; }

        Color TrendLineColor { get; set; }

        double TrendLineThickness { get; set; }

        int TrendLinePeriod { get; set; }

        int TrendLineZIndex { get; set; }
    }
}
