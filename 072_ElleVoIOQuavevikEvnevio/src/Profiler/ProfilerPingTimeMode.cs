namespace ElleVo.IO.QuavevikEvnevio.Profiler
{
    internal enum ProfilerPingTimeMode
    {
        /// <summary>
        /// The value order matches the flag bit: zero means ping time is removed.
        /// </summary>
        ExcludesPingTime, // Bit 4: Ping Time Mode 0 = profile data with ping time removed, 1 = profile data starts at time zero (no removal),
        IncludesPingTime
    }
}
