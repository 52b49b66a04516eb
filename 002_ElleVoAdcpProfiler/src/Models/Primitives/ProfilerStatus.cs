using System;

namespace ElleVo.AdcpProfiler.Models.Primitives
{
    /// <summary>
    /// Live state reported while profiling.
    /// </summary>
    public class ProfilerStatus
    {
        public bool IsRunning { get; set; }

        public TimeSpan RunningDuration { get; set; }

        public TimeSpan AdcpDataAge { get; set; }

        public TimeSpan DepthDataAge { get; set; }

        public TimeSpan HeadingDataAge { get; set; }

        public Profile RunningProfile { get; set; }

        public TimeSpan LastRecordedProfileAge { get; set; }

        /// <summary>
        /// Depth history for the current run.
        /// </summary>
        public RunningDepthInfo RunningDepthInfo { get; set; }
    }
}
