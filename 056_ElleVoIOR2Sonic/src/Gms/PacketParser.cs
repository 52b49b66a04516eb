using System;
using System.IO;
using System.Text;

namespace ElleVo.Gms.Core.Protocols.R2Sonic
{
    /// <summary>
    /// The R2Sonic data packets that the device tells apart. Each packet starts with a four-letter
    /// name: I bathymetry (BTH0, one per ping), II snippets (SNI0), III water column (WCD0),
    /// IV acoustic image (AID0), V TruePix (TPX0). VI and VII have no packet name here.
    /// </summary>
    internal enum PacketType
    {
        None,
        I,
        II,
        III,
        IV,
        V,
        VI,
        VII,
    }

    /// <summary>
    /// One R2Sonic packet: its type.
    /// </summary>
    internal class Packet
    {
        public Packet(PacketType packetType)
        {
            PacketType = packetType;
        }

        public PacketType PacketType { get; }
    }

    /// <summary>
    /// Reads the header of an R2Sonic packet: the four-letter name, then the packet size in bytes
    /// (32-bit big-endian, the whole packet). A packet shorter than its header or than its size
    /// is refused; an unknown name gives PacketType.None.
    /// </summary>
    internal static class PacketParser
    {
        public const int HeaderSize = 8;

        public static Packet Create(byte[] data)
        {
            if (data == null || data.Length < HeaderSize)
            {
                throw new InvalidDataException("R2Sonic packet shorter than its header");
            }

            var name = Encoding.ASCII.GetString(data, 0, 4);
            var size = (data[4] << 24) | (data[5] << 16) | (data[6] << 8) | data[7];
            if (size < HeaderSize || size > data.Length)
            {
                throw new InvalidDataException($"R2Sonic packet size {size} does not fit the {data.Length} bytes received");
            }

            return new Packet(ToPacketType(name));
        }

        private static PacketType ToPacketType(string name)
        {
            switch (name)
            {
                case "BTH0": return PacketType.I;
                case "SNI0": return PacketType.II;
                case "WCD0": return PacketType.III;
                case "AID0": return PacketType.IV;
                case "TPX0": return PacketType.V;
                default: return PacketType.None;
            }
        }
    }
}
