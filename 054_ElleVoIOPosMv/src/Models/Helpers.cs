using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ElleVo.IO.PosMv.Models
{
    /// <summary>
    /// The byte span must hold at least 4 bytes for a float or 8 for a double; otherwise
    /// MemoryMarshal.Read throws.
    /// </summary>
    internal static class Helpers
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static float ReadFloatLittleEndian(this ReadOnlySpan<byte> source)
        {
            // Read the float value (native endianness)
            float floatValue = MemoryMarshal.Read<float>(source);
            
            // If we're on a big-endian system, we need to reverse the bytes
            if (!BitConverter.IsLittleEndian)
            {
                // The native read is re-serialised and its bytes are reversed, giving
                // little-endian behaviour on big-endian hosts; on little-endian hosts this block
                // is skipped.
                Span<byte> bytes = stackalloc byte[4];
                MemoryMarshal.Write(bytes, ref floatValue);
                bytes.Reverse();
                floatValue = MemoryMarshal.Read<float>(bytes);
            }
            
            return floatValue;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double ReadDoubleLittleEndian(this ReadOnlySpan<byte> source)
        {
            // Read the double value (native endianness)
            double doubleValue = MemoryMarshal.Read<double>(source);
            
            // If we're on a big-endian system, we need to reverse the bytes
            if (!BitConverter.IsLittleEndian)
            {
                Span<byte> bytes = stackalloc byte[8];
                MemoryMarshal.Write(bytes, ref doubleValue);
                bytes.Reverse();
                doubleValue = MemoryMarshal.Read<double>(bytes);
            }
            
            return doubleValue;
        }

        public static DateTime? PosMvOffset { get; set; }
    }
}
