/*
 * Holds one range-test result row. Most measurements are kept as preformatted strings. The range
 * is also stored as a Length, and ResultsViewModel uses that value to compute statistics.
 */
using System;
using ElleVo.Common.Units;

namespace ElleVo.Acoustics.RangeTestTool.Models
{
    public class ResultItem
    {
        public DateTime TimeStamp { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public RangeTestOption Type { get; set; }
        public string Int { get; set; }
        public string TravelTime { get; set; }
        public string TurnaroundTime { get; set; }
        public string SoundVelocity { get; set; }
        public string Range { get; set; }
        /// <summary>
        /// ResultsViewModel averages this value's DistanceValue across selected rows and takes its
        /// standard deviation, independent of the Range string.
        /// </summary>
        public Length RangeLength { get; set; }
        public int CrossCorrelation { get; set; }
        public int SignalToNoise { get; set; }
        public int Amplitude { get; set; }
        public int InterferenceLevel { get; set; }
        public int ForwardErrorCorrection { get; set; }
    }
}
