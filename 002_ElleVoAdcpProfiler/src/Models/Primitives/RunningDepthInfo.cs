using System;

namespace ElleVo.AdcpProfiler.Models.Primitives
{
    /// <summary>
    /// Depths stored relative to StartTime.
    /// </summary>
    public class RunningDepthInfo
    {
        public DateTime StartTime { get; set; }

        public TimeDepth[] Depths { get; set; }
    }
}
