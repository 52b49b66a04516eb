/*
 * Declares the time and raw data of a Ranger message, plus request send outcomes.
 */
using System;

namespace ElleVo.Acoustics.IO.RangerControl
{
    public interface IRangerMessage
    {
        TimeSpan MessageTime { get; }
        string Data { get; }
    }

    public enum RequestState
    {
        Sent,
        TxError
    }
}
