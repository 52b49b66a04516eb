/*
 * Checks how PacketParser.Create reads an R2Sonic packet: the four-character name at the start
 * picks the PacketType, and the 32-bit size after it must fit in the data given.
 */
using System.IO;
using System.Text;
using ElleVo.Gms.Core.Protocols.R2Sonic;
using Xunit;

namespace ElleVo.IO.R2Sonic.Tests
{
    /// <summary>
    /// The packet reading that R2SonicDevice sorts its streams by (the device itself holds a
    /// ResourceDictionary and does not load under Mono).
    /// </summary>
    public class PacketParserTests
    {
        /// <summary>
        /// The name fills bytes 0–3 and size is written big-endian into bytes 4–7; length sets the
        /// array size, so size and length can disagree.
        /// </summary>
        private static byte[] Packet(string name, int size, int length)
        {
            var data = new byte[length];
            Encoding.ASCII.GetBytes(name).CopyTo(data, 0);
            data[4] = (byte)(size >> 24);
            data[5] = (byte)(size >> 16);
            data[6] = (byte)(size >> 8);
            data[7] = (byte)size;
            return data;
        }

        [Fact]
        public void PacketNameGivesItsStream()
        {
            Assert.Equal(PacketType.I, PacketParser.Create(Packet("BTH0", 300, 300)).PacketType);
            Assert.Equal(PacketType.III, PacketParser.Create(Packet("WCD0", 20, 20)).PacketType);
            Assert.Equal(PacketType.None, PacketParser.Create(Packet("XYZ0", 20, 20)).PacketType);
        }

        [Fact]
        public void ShortPacketIsRefused()
        {
            // Five bytes cannot hold the name and size, and a size of 300 over only 200 bytes is
            // refused the same way.
            Assert.Throws<InvalidDataException>(() => PacketParser.Create(new byte[5]));
            Assert.Throws<InvalidDataException>(() => PacketParser.Create(Packet("BTH0", 300, 200)));
        }
    }
}
