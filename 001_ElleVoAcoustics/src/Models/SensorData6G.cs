/*
 * Defines enums for 6G sensor exchanges: the logging binning mode, request outcomes and the
 * wideband version.
 */
using System.Runtime.CompilerServices;
using ElleVo.Common.Events;

namespace ElleVo.Acoustics.Models
{
    /// <summary>
    /// Defines how frequently to log environmental data.
    /// </summary>
    public enum BinningOption { None, Pressure, Depth }

    /// <summary>
    /// Good is zero, so a default ResponseStatus reads as success.
    /// </summary>
    public enum ResponseStatus
    {
        Good,

        Bad,

        AuthFailed,

        NoReply,

        NoData,

        WaitingOnUser,

        InvalidSetup,

        Cancelled,

        TimedOut
    }


    /// <summary>
    /// Unknown is zero and so the default.
    /// </summary>
    public enum WidebandVersion
    {
        Unknown,

        WideBand2,

        WideBand2Plus
    }
}
