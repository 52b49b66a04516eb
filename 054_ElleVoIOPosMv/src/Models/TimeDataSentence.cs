/*
 * A data sentence that holds the receive system time plus the UTC time reported by the message
 * itself.
 */
using System;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.PosMv.Models;

public class TimeDataSentence : DataSentence, IMessageUtc
{
    public TimeDataSentence(TimeSpan systemTime) : base(systemTime)
    {
    }

    public DateTime MessageUtc { get; set; }
}
