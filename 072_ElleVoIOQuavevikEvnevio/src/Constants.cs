/*
 * Declares the enumerations shared by the Quavevik Evnevio code and its profiler view models: data
 * reply modes, data formats, source types, profiler orientation, data type, ping-time mode and
 * profile source.
 */
namespace ElleVo.IO.QuavevikEvnevio
{
    public enum DataReplyMode
    {
        AsciiText,
        Hex,
        Binary,
        Csv
    }

    public enum EvnevioFormat
    {
        Processed,
        Raw,
        Short,
        Long,
    }

    public enum SourceType
    {
        /// <summary>
        /// Values are set explicitly, so reordering members never changes them; casting any other
        /// number yields an unnamed value rather than failing.
        /// </summary>
        NoDevice    = 0x20, //32
        Sonar       = 0x22, //34
        Profiler    = 0x25, //37
        Bathy       = 0x27, //39
        Altitude    = 0x35 //53
    }  
}

namespace ElleVo.IO.QuavevikEvnevio.Profiler
{
    public enum ProfilerOrientation
    {
        Upright,
        Reversed,
    }

    public enum ProfilerDataType
    {
        RawMicroSecondsOrMillimetres,
        RawTenMicroSecondsOrCentimetres,
    }

    public enum ProfilerPingTimeMode
    {
        ExcludesPingTime,
        IncludesPingTime,
    }
}

namespace ElleVo.IO.QuavevikEvnevio.Profiler.ViewModels
{
    internal enum ProfileSource
    {
        Master,
        Slave,
    }
}
