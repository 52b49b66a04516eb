namespace ElleVo.AdcpProfiler.Models.Primitives
{
    public class TimeDepth
    {
        /// <summary>
        /// Seconds from StartTime, capped at 65535 by the ushort type.
        /// </summary>
        public ushort TimeOffsetSeconds { get; set; }

        /// <summary>
        /// Short type stores whole values only.
        /// </summary>
        public short Depth { get; set; }
    }
}
