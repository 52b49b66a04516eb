namespace ElleVo.IO.QuavevikEvnevio.Profiler
{
    internal enum ProfilerDataType
    {   // Bit 1: Profiler Data Type 0 = raw=uS, processed=mm
        /// <summary>
        /// The value order matches bit 1 of the unit flags; zero means raw microseconds or
        /// processed millimetres.
        /// </summary>
        RawMicroSecondsOrMillimetres,
        MicroSecondTimeFlight
    }
}
