/*
 * Decodes six little-endian bytes as an unsigned 48-bit count of microseconds and returns it as a
 * TimeSpan.
 */
using System;

namespace ElleVo.IO.Lodestar.Models
{
    static class Utilities
    {
        public static TimeSpan ParseUint48TimeSpan(byte[] buffer, int offset, int count)
        {
            // Equivalent to rejecting a count below six; bytes beyond the sixth are ignored.
            if (offset + count < offset + 6)
            {
                throw new FormatException();
            }

            var ticks = (long)buffer[offset + 5] << 40 |
                        (long)buffer[offset + 4] << 32 |
                        (long)buffer[offset + 3] << 24 |
                        (long)buffer[offset + 2] << 16 |
                        (long)buffer[offset + 1] << 8 |
                        buffer[offset];
            // One TimeSpan tick is 100 ns, so each counted unit is 10 ticks, or 1 µs; a raw value
            // of 1,000,000 gives one second.
            return TimeSpan.FromTicks(ticks * 10L);
        }
    }
}
