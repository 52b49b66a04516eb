using System;

namespace ElleVo.Ais.Models
{
    /// <summary>
    /// A decoded AIS message: the vessel it is from and the time it was received.
    /// </summary>
    internal interface IAisMessage
    {
        uint Mmsi { get; }

        DateTime UtcTime { get; }
    }
}
