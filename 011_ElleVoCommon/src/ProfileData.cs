using System.Collections.Generic;

namespace ElleVo.Common
{
    /// <summary>
    /// Series, titles and axis settings of a profile chart. Every series starts as an empty list,
    /// and the optional axis settings start unset (NaN).
    /// </summary>
    public class ProfileData
    {
        public string ChartTitle { get; set; } = string.Empty;

        public string XAxisTitle { get; set; } = string.Empty;

        public string YAxisTitle { get; set; } = string.Empty;

        public double XAxisLabelAngleDegrees { get; set; }

        public string XUnitOfMeasure { get; set; } = string.Empty;

        public string YUnitOfMeasure { get; set; } = string.Empty;

        public string XStringFormat { get; set; } = string.Empty;

        public string YStringFormat { get; set; } = string.Empty;

        public IList<ProfileItem> Profile { get; set; } = new List<ProfileItem>();

        public IList<ProfileItem> Profile2 { get; set; } = new List<ProfileItem>();

        public IList<ProfileItem> Points { get; set; } = new List<ProfileItem>();

        public IList<ProfileItem> Points2 { get; set; } = new List<ProfileItem>();

        public IList<ProfileItem> LineData { get; set; } = new List<ProfileItem>();

        public string ProfileTitle { get; set; } = string.Empty;

        public string Profile2Title { get; set; } = string.Empty;

        public string PointsTitle { get; set; } = string.Empty;

        public string Points2Title { get; set; } = string.Empty;

        public bool EqualScaling { get; set; }

        public bool ShowLegend { get; set; }

        /// <summary>
        /// X grid step; NaN until set.
        /// </summary>
        public double Interval { get; set; } = double.NaN;

        public bool HasSetInterval => !double.IsNaN(Interval);

        public double StartingValue { get; set; }

        public double EndingValue { get; set; }

        /// <summary>
        /// Fixed lower X limit; NaN until set, which leaves the limit to the data.
        /// </summary>
        public double MinXAxisValue { get; set; } = double.NaN;

        public bool HasMinXAxisValue => !double.IsNaN(MinXAxisValue);

        /// <summary>
        /// Fixed upper X limit; NaN until set, which leaves the limit to the data.
        /// </summary>
        public double MaxXAxisValue { get; set; } = double.NaN;

        public bool HasMaxXAxisValue => !double.IsNaN(MaxXAxisValue);
    }
}
