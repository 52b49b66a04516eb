using System;
using System.Linq;
using System.IO;
using ElleVo.Gms.Core.Protocols.S7K;
using ElleVo.IO.S7K.Models;
using Xunit;

namespace ElleVo.IO.S7K.Tests
{
    /// <summary>
    /// The steps of S7KDevice's decode: packets joined, record read, ping number taken (the device
    /// itself overrides a member typed ResourceDictionary and does not load under Mono).
    /// </summary>
    public class S7KDecodeTests
    {
        /// <summary>
        /// A 7027 record: the 64-byte frame, a record type header with ping number 42, and the
        /// checksum (sum of the bytes before it) flagged valid.
        /// </summary>
        private static byte[] Record7027(uint ping)
        {
            var record = new byte[64 + 30 + 4];
            BitConverter.GetBytes((ushort)5).CopyTo(record, 0);
            BitConverter.GetBytes((ushort)60).CopyTo(record, 2);
            BitConverter.GetBytes(0x0000FFFFu).CopyTo(record, 4);
            BitConverter.GetBytes((uint)record.Length).CopyTo(record, 8);
            BitConverter.GetBytes(7027u).CopyTo(record, 32);
            BitConverter.GetBytes((ushort)1).CopyTo(record, 48);
            BitConverter.GetBytes(ping).CopyTo(record, 64 + 8);
            uint sum = 0;
            for (var i = 0; i < record.Length - 4; i++) sum += record[i];
            BitConverter.GetBytes(sum).CopyTo(record, record.Length - 4);
            return record;
        }

        private static byte[] Packet(byte[] record, int start, int count, uint totalPackets, ushort transmission)
        {
            var packet = new byte[36 + count];
            BitConverter.GetBytes(totalPackets).CopyTo(packet, 4);
            BitConverter.GetBytes(transmission).CopyTo(packet, 10);
            Array.Copy(record, start, packet, 36, count);
            return packet;
        }

        [Fact]
        public void RecordSplitOverTwoPackets_IsJoinedAndGivesItsPingNumber()
        {
            var combiner = new PacketCombiner();
            var record = Record7027(42);

            Assert.Equal(0, combiner.AddBytesAndGetDataFrame(new ArraySegment<byte>(Packet(record, 0, 50, 2, 7))).Length);
            var whole = combiner.AddBytesAndGetDataFrame(new ArraySegment<byte>(Packet(record, 50, record.Length - 50, 2, 7))).ToArray();

            var s7k = PacketParser.Create(whole);
            Assert.Equal(PacketType.S7KRT_BATHYMETRY_DATA, s7k.DataRecordFrame.PacketType);
            Assert.Equal(42UL, new Bathymetry7027(s7k).ping_number);
        }

        [Fact]
        public void BadChecksumShortRecordOrLostPacket_AreRefused()
        {
            var record = Record7027(42);
            var bad = (byte[])record.Clone();
            bad[70] ^= 0xFF;
            Assert.Throws<InvalidDataException>(() => PacketParser.Create(bad));
            Assert.Throws<InvalidDataException>(() => PacketParser.Create(record.Take(60).ToArray()));

            // A packet of a new transmission drops the half-joined record.
            var combiner = new PacketCombiner();
            combiner.AddBytesAndGetDataFrame(new ArraySegment<byte>(Packet(record, 0, 50, 2, 7)));
            Assert.Equal(0, combiner.AddBytesAndGetDataFrame(new ArraySegment<byte>(Packet(record, 50, record.Length - 50, 2, 8))).Length);
        }
    }
}
