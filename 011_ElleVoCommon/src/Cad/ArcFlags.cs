using System;

namespace ElleVo.Common.Cad
{
    /// <summary>
    /// Indicates whether sweep is clockwise or counter-clockwise and
    /// whether the larger or smaller arc is used along a WktEllipticalArc.
    /// </summary>
    [Flags]
    public enum ArcFlags
    {
        /// <summary>
        /// None means counter-clockwise and an arc under 180 degrees; test each bit independently.
        /// </summary>
        None = 0,

        /// <summary>
        /// Specifies whether the sweep angle is increasing or decreasing.
        /// </summary>
        Clockwise = 1,

        /// <summary>
        /// Specifies whether the arc angle is greater than or equal to 180 degrees.
        /// </summary>
        LargeArc = 2
    }
}
