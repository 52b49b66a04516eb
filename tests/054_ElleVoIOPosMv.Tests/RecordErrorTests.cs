/*
 * Checks the ways a POS MV record is refused: a changed byte breaks the word checksum, a record
 * cut shorter than its byte count throws in the decode strategy, and a group 99 record is turned
 * down by strategies for other groups.
 */
using System;
using ElleVo.IO.PosMv.Models;
using Xunit;
using static ElleVo.IO.PosMv.Tests.PosMvRecords;

namespace ElleVo.IO.PosMv.Tests
{
    public class RecordErrorTests
    {
        private static byte[] HeaveRecord() => Record(111, w =>
        {
            // Status 3 sets both heave valid bits.
            w.Write(0.25f); w.Write(0.02f); w.Write(3u); w.Write(-0.4f); w.Write(0.05f);
            w.Write(0.0); w.Write(0.0); w.Write(0u); w.Write(0u);
        });

        [Fact]
        public void ChangedByteFailsTheWordChecksum()
        {
            var bytes = HeaveRecord();
            Assert.True(new Packet(bytes).IsValidChecksum());

            // Byte 40 lies in the fields, past the 34 bytes of header and time block; flipping its
            // low bit changes one 16-bit word, so the words no longer sum to zero.
            bytes[40] ^= 0x01;

            Assert.False(new Packet(bytes).IsValidChecksum());
        }

        [Fact]
        public void RecordShorterThanItsByteCountThrows()
        {
            // The device counts the exception and publishes nothing from the record.
            var bytes = HeaveRecord();
            // The copy is 64 of the 84 bytes while its byte count still says 76, so reading the
            // fields runs past the end of the array.
            var shortRecord = new byte[bytes.Length - 20];
            Array.Copy(bytes, shortRecord, shortRecord.Length);
            var strategy = new Group111DecodeStrategy(new Parent());

            Assert.Throws<ArgumentOutOfRangeException>(() => strategy.Decode(TimeSpan.Zero, shortRecord));
        }

        [Fact]
        public void RecordOfAnotherGroupIsNotDecoded()
        {
            var bytes = Record(99, w => w.Write(new byte[8]));
            var packet = new Packet(bytes);

            Assert.Equal((ushort)99, packet.GroupID);
            // Strategies for groups 10 and 29 return false from Decode, and group 1's ThisIsMe
            // returns false on the raw bytes.
            Assert.False(new Group10DecodeStrategy(new Parent(), null).Decode(TimeSpan.Zero, packet));
            Assert.False(new Group29DecodeStrategy(new Parent(), null).Decode(TimeSpan.Zero, packet));
            Assert.False(new Group1DecodeStrategy(new Parent(), null).ThisIsMe(bytes));
        }
    }
}
