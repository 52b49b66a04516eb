using System;
using System.Linq;
using ElleVo.TimeSync.Models.SntpServer;
using Xunit;

namespace ElleVo.TimeSync.Tests
{
    public class NtpMessageTests
    {
        // 2020-01-01T00:00:00Z is 1577836800 s after 1970, plus 2208988800 s from 1900 to 1970:
        // 3786825600 = 0xE1B65F80 NTP seconds.
        private static byte[] ClientRequest()
        {
            var bytes = new byte[48];
            bytes[0] = 0x23; // LI 0, version 4, mode 3 (client)
            bytes[2] = 6;    // poll 2^6 s
            // transmit timestamp 2020-01-01T00:00:00.5Z: seconds 0xE1B65F80, fraction 0x80000000
            new byte[] { 0xE1, 0xB6, 0x5F, 0x80, 0x80, 0x00, 0x00, 0x00 }.CopyTo(bytes, 40);
            return bytes;
        }

        [Fact]
        public void ServerReplyEchoesClientTimeAndCarriesItsOwnTimes()
        {
            var request = NtpMessage.ParseFromBytes(ClientRequest());
            Assert.False(request.IsError);

            var receive = new DateTime(2020, 1, 1, 0, 0, 1, DateTimeKind.Utc);
            var transmit = receive.AddMilliseconds(250);
            var reference = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var reply = NtpMessage.GenerateReplyFrom(request.Value, receive, transmit, reference).Value.ToByteArray();

            Assert.Equal(48, reply.Length);
            Assert.Equal(0x24, reply[0]); // LI 0, version 4, mode 4 (server)
            Assert.Equal(1, reply[1]);    // stratum 1: a synced primary
            // reference 0xE1B65F80.0, originate = client's transmit, receive 0xE1B65F81.0,
            // transmit 0xE1B65F81 + 0.25 s (0x40000000)
            Assert.Equal(new byte[] { 0xE1, 0xB6, 0x5F, 0x80, 0, 0, 0, 0 }, reply.Skip(16).Take(8).ToArray());
            Assert.Equal(new byte[] { 0xE1, 0xB6, 0x5F, 0x80, 0x80, 0, 0, 0 }, reply.Skip(24).Take(8).ToArray());
            Assert.Equal(new byte[] { 0xE1, 0xB6, 0x5F, 0x81, 0, 0, 0, 0 }, reply.Skip(32).Take(8).ToArray());
            Assert.Equal(new byte[] { 0xE1, 0xB6, 0x5F, 0x81, 0x40, 0, 0, 0 }, reply.Skip(40).Take(8).ToArray());
        }

        [Fact]
        public void ShortPacketIsRejected()
        {
            Assert.True(NtpMessage.ParseFromBytes(new byte[47]).IsError);
        }
    }
}
