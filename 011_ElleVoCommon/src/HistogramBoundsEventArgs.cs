/*
 * Event data carrying a histogram's new upper and lower bounds, raised by
 * RangeHistogram.NotifyBoundsChanged.
 */
using System;

namespace ElleVo.Common
{
    public class HistogramBoundsEventArgs : EventArgs
    {
        public readonly double Max;
        public readonly double Min;
        public HistogramBoundsEventArgs(double max, double min)
        {
            Max = max;
            Min = min;
        }
    }
}
