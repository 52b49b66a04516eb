namespace ElleVo.IO.QuavevikEvnevio.Profiler
{
    internal enum ProfilerOrientation
    {
        /// <summary>
        /// The value order matches the flag bit: zero is Upright and one is Inverted.
        /// </summary>
        Upright, // Bit 0: Head orientation 0 = Upright, 1 = Inverted (zero is stored in a table loaded at host power-up); readings)
        Inverted
    }
}
