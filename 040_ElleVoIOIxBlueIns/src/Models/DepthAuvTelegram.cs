/*
 * Builds the depth aid for the INS. The identifier byte 0x12 comes first, then validity time in
 * seconds, depth and its standard deviation in metres, and latency in seconds, each as a
 * big-endian double. The validity flag follows as one byte, 34 bytes in all.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Units;

namespace ElleVo.IO.IxBlueIns.Models
{
    /// <summary>
    /// A depth (positive down) for the INS.
    /// </summary>
    internal class DepthAuvTelegram : AuvTelegram
    {
        public TimeSpan DataValidityTime { get; set; }
        public Length Depth { get; set; }
        public Length DepthStdDev { get; set; }
        public TimeSpan RealtimeLatency { get; set; }
        public ValidityFlag ValidityFlag { get; set; }

        protected override byte Id => 0x12;

        protected override void WriteFields(List<byte> payload)
        {
            Write(payload, DataValidityTime.TotalSeconds);
            Write(payload, Depth.Metres);
            Write(payload, DepthStdDev.Metres);
            Write(payload, RealtimeLatency.TotalSeconds);
            Write(payload, (byte)ValidityFlag);
        }

        public override string ToString() => $"Depth {DataValidityTime} {Depth.Metres:F3} sd {DepthStdDev.Metres:F3} {ValidityFlag}";
    }
}
