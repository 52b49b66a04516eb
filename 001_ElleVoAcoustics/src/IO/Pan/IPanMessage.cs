/*
 * Declares the time and raw data of a Pan message, plus enums for send outcomes and response
 * outcomes.
 */
using System;

namespace ElleVo.Acoustics.IO.Pan
{
    public interface IPanMessage
    {
        TimeSpan MessageTime { get; }
        string Data { get; }
    }

    public enum RequestState
    {
        Sent,
        TxError
    }

    public enum ResponeState
    {
        Ok,
        Error,
        NoReply, 
        TimedOut
    }
}
