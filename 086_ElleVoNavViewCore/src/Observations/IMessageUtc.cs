/*
 * A message's raw bytes with its system time and UTC time.
 */
using System;
using ElleVo.Common.Time;

namespace ElleVo.NavViewCore.Observations {
    public interface IMessageUtc {
        TimeSpan SystemTime { get; }
        DateTime MessageUtc { get; }
        byte[] Data { get; }
    }
}
