using System;

namespace ElleVo.AdcpProfiler.Models.Primitives
{
    /// <summary>
    /// Time and name of a recorded profile.
    /// </summary>
    public class ProfileInfo
    {
        public DateTime UtcTime { get; set; }

        public string Name { get; set; }
    }
}
