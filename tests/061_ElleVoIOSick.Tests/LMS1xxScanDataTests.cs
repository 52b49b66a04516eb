/*
 * Builds a binary LMS1xx scan telegram by hand and checks that the message layer strips its
 * framing and checksum and that ScanData reads counters, time stamp and the distance channel. The
 * telegram is a command prefix followed by big-endian fields, wrapped in a four-byte start marker,
 * a payload length and an XOR checksum. Other tests check request payload text, matching a payload
 * region at a fixed offset, and refusing a telegram whose checksum byte is altered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ElleVo.Common.Units;
using ElleVo.IO.Sick.Core;
using ElleVo.IO.Sick.LMS1xx;
using Xunit;

namespace ElleVo.IO.Sick.Tests
{
    public class LMS1xxScanDataTests
    {
        // Writes big-endian values, as the laser sends them.
        private static void U16(List<byte> b, int v) { b.Add((byte)(v >> 8)); b.Add((byte)v); }
        /// <summary>
        /// U32 writes the upper 16 bits through U16 and then the lower 16, so all four bytes go out
        /// most significant first.
        /// </summary>
        private static void U32(List<byte> b, long v) { U16(b, (int)(v >> 16)); U16(b, (int)(v & 0xFFFF)); }

        private static byte[] ScanTelegram(uint microseconds)
        {
            // The ASCII prefix, with its trailing space, is the command type and command that the
            // message reports back.
            var p = new List<byte>(Encoding.ASCII.GetBytes("sSN LMDscandata "));
            U16(p, 1); U16(p, 1); U32(p, 0x00ABCDEF);           // version, device number, serial
            p.Add(0); p.Add(0);                                   // reserved, status
            U16(p, 7); U16(p, 42);                                // telegram and scan counters
            U32(p, 1000); U32(p, 2000);                           // time since start-up, of transmission
            p.AddRange(new byte[] { 0, 0, 0, 0, 0, 0 });          // digital in/out, reserved
            U32(p, 2500); U32(p, 27000);                          // scan and measurement frequency
            U16(p, 0);                                            // no encoder
            U16(p, 1);                                            // one 16-bit channel
            p.AddRange(Encoding.ASCII.GetBytes("DIST1"));
            U32(p, 0x3F800000); U32(p, 0);                        // scale 1.0, offset 0
            // Angles are in ten-thousandths of a degree: -450000 is -45° and 5000 is 0.5°; the
            // unchecked cast writes the negative start as its two's-complement bit pattern.
            U32(p, unchecked((uint)-450000)); U16(p, 5000);       // start -45°, step 0.5°
            U16(p, 3); U16(p, 1000); U16(p, 2000); U16(p, 65535); // three distances (mm)
            U16(p, 0);                                            // no 8-bit channel
            U16(p, 0); U16(p, 0);                                 // position, no name
            U16(p, 0); U16(p, 1);                                 // comment, time stamp follows
            // The year as two bytes, then one byte each for month, day, hour, minute and second;
            // the microseconds follow.
            U16(p, 2026); p.AddRange(new byte[] { 12, 13, 10, 20, 30 });
            U32(p, microseconds);
            U16(p, 0);
            var frame = new List<byte> { 2, 2, 2, 2 };
            // The length counts only the payload, not the start marker or the checksum byte.
            U32(frame, p.Count);
            frame.AddRange(p);
            // The checksum is the XOR of every payload byte, appended after the payload.
            frame.Add(p.Aggregate((byte)0, (x, y) => (byte)(x ^ y)));
            return frame.ToArray();
        }

        private static ScanData Parse(byte[] telegram, out LMS1xxMessage message)
        {
            // FromMessage checks the framing and checksum and keeps the payload, which ScanData
            // then reads from a stream that is disposed after use.
            message = new LMS1xxMessage().FromMessage(telegram);
            using (var stream = message.GetPayloadStream())
                return new ScanData().FromStream(stream);
        }

        [Fact]
        public void StreamedScanGivesDistancesAndAngles()
        {
            var scan = Parse(ScanTelegram(250000), out var message);

            Assert.Equal(ScanData.CommandTypeStream, message.CommandType);
            Assert.Equal(ScanData.Command, message.Command);
            Assert.Equal(42, scan.ScanCounter);
            // 250000 µs gives the 250 ms of the expected time stamp.
            Assert.Equal(new DateTime(2026, 12, 13, 10, 20, 30, 250), scan.TimeStamp);
            var channel = scan.ChannelData16Bit.Single();
            Assert.Equal(OutputChannelContent.DIST1, channel.Content);

            var obs = channel.CreateObservation(TimeSpan.FromSeconds(1), scan.ScanCounter);
            Assert.Equal(-45.0, obs.StartAngle.DecimalDegrees, 9);
            Assert.Equal(0.5, obs.Step.DecimalDegrees, 9);
            Assert.Equal(LengthUnit.Millimetre, obs.ValueUnits);
            // The 65535 reading is passed through unchanged in Values.
            Assert.Equal(new ushort[] { 1000, 2000, 65535 }, obs.Values);
        }

        [Fact]
        public void TimeStampNearTheNextSecondDoesNotThrow()
        {
            // 999600 µs is 999.6 ms; the result keeps 999, so the fraction is dropped instead of
            // being rounded up to 1000, past the largest millisecond DateTime accepts.
            var scan = Parse(ScanTelegram(999600), out _);

            Assert.Equal(999, scan.TimeStamp.Value.Millisecond);
        }

        [Fact]
        public void RequestPayloadHoldsOnlyTheCommand()
        {
            // The expected strings match the payloads byte for byte, so the trailing space in the
            // first request is part of it.
            Assert.Equal("sRN SCdevicestate ", Encoding.ASCII.GetString(new GetDeviceState().FormatPayload()));
            Assert.Equal("sMN LMCstartmeas", Encoding.ASCII.GetString(new StartMeasurement().FormatPayload()));
        }

        [Fact]
        public void PayloadSubregionIsMatchedAtItsOffset()
        {
            var message = new LMS1xxMessage().FromPayload(Encoding.ASCII.GetBytes("sAN Run \x01"));

            // "Run" starts after the four characters "sAN ", so it matches at offset 4 but not at
            // 0; the region is compared only at the given offset, not searched for.
            Assert.True(message.MatchPayloadSubregion(4, Encoding.ASCII.GetBytes("Run")));
            Assert.False(message.MatchPayloadSubregion(0, Encoding.ASCII.GetBytes("Run")));
        }

        [Fact]
        public void BadChecksumIsRefused()
        {
            var telegram = ScanTelegram(0);
            // Flipping the last byte spoils the XOR checksum while leaving the rest of the
            // telegram intact.
            telegram[telegram.Length - 1] ^= 0xFF;

            Assert.Throws<SickInvalidChecksumException>(() => new LMS1xxMessage().FromMessage(telegram));
        }
    }
}
