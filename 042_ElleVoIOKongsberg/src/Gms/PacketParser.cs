using System;
using System.IO;

namespace ElleVo.Gms.Core.Protocols.Em
{
    /// <summary>
    /// Checks the framing of one EM series datagram: a 4-byte little-endian length (the bytes that
    /// follow it), STX, the datagram body, ETX, and a 16-bit little-endian checksum that is the sum
    /// of the bytes between STX and ETX.
    /// </summary>
    internal static class PacketParser
    {
        public const byte STX = 0x02;
        public const byte ETX = 0x03;

        public static void ValidateMessage(byte[] data)
        {
            if (data == null || data.Length < 4 + 1 + 1 + 3)
            {
                throw new InvalidDataException("EM datagram too short");
            }
            int length = BitConverter.ToInt32(data, 0);
            if (length != data.Length - 4)
            {
                throw new InvalidDataException($"EM datagram length {length} does not match the {data.Length - 4} bytes received");
            }
            if (data[4] != STX)
            {
                throw new InvalidDataException("EM datagram does not start with STX");
            }
            int etx = data.Length - 3;
            if (data[etx] != ETX)
            {
                throw new InvalidDataException("EM datagram does not end with ETX");
            }
            ushort sum = 0;
            for (int i = 5; i < etx; i++)
            {
                sum += data[i];
            }
            ushort checksum = BitConverter.ToUInt16(data, etx + 1);
            if (sum != checksum)
            {
                throw new InvalidDataException($"EM datagram checksum {checksum:X4} does not match {sum:X4}");
            }
        }
    }
}
