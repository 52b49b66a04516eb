using System;
using System.Collections.Generic;

namespace ElleVo.IO.IxBlueIns.Models
{
    /// <summary>
    /// Binary aiding telegram for the INS AUV input port: an identifier byte, then the fields in
    /// big-endian order (times and values as 64-bit floats, in seconds, degrees and metres).
    /// </summary>
    internal abstract class AuvTelegram
    {
        protected abstract byte Id { get; }

        protected abstract void WriteFields(List<byte> payload);

        public byte[] FormatPayload()
        {
            var payload = new List<byte> { Id };
            WriteFields(payload);
            return payload.ToArray();
        }

        protected static void Write(List<byte> payload, double value)
        {
            var bytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            payload.AddRange(bytes);
        }

        protected static void Write(List<byte> payload, byte value)
        {
            payload.Add(value);
        }
    }

    /// <summary>
    /// UTC time of day for the INS clock.
    /// </summary>
    internal class UtcTimeTelegram : AuvTelegram
    {
        public DateTime UtcTime { get; set; }

        protected override byte Id => 0x10;

        protected override void WriteFields(List<byte> payload)
        {
            Write(payload, UtcTime.TimeOfDay.TotalSeconds);
        }

        public override string ToString() => $"UTC {UtcTime:HH:mm:ss.fff}";
    }
}
