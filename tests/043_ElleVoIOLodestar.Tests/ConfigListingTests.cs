/*
 * Parses a Lodestar configuration listing, one space-separated command per line, into port, sound
 * velocity source and DVL settings. It also checks that an unknown parity letter is refused.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.IO.Lodestar.Config;
using Xunit;

namespace ElleVo.IO.Lodestar.Tests
{
    public class ConfigListingTests
    {
        // The listing is parsed without a link to the unit.
        private sealed class NoLink : ILodestarIO
        {
            /// <summary>
            /// Every member throws, so the test fails if parsing tries to talk to the unit.
            /// </summary>
            public void SendMessageNoReply(byte[] buffer, int offset, int count) => throw new NotSupportedException();
            public Task<bool> SendMessageNoReplyAsync(byte[] buffer, int offset, int count) => throw new NotSupportedException();
            public Task<string> SendCommandAndGetReplyAsync(string message, TimeSpan? timeout = null, CancellationToken ct = default) => throw new NotSupportedException();
        }

        [Fact]
        public void ListingSetsPortsAndSoundVelocitySource()
        {
            var config = new LodestarConfig(new NoLink());

            // For OP 1, which the config exposes as C1, the lines set 19200 baud, 7 data bits,
            // even parity, 2 stop bits, RS-485 protocol, enabled and echo off. They then set the
            // SVS type and a DVL setting, plus one line that is not checked here.
            config.ParseConfig("OP 1 SER 19200 7 E 2\nOP 1 PROT 485H\nOP 1 EN 1\nOP 1 ECHO 0\nSVS TYPE PSONSS\nDVL LATENCY 0.002\nGC SETTLE 200");

            var c1 = config.PortManager.C1;
            Assert.Equal((19200, 7, LodestarParity.Even, 2), (c1.SerialPortConfig.BaudRate, c1.SerialPortConfig.DataBits, c1.SerialPortConfig.Parity, c1.SerialPortConfig.StopBits));
            Assert.Equal(UartMode.Rs485H, c1.SerialPortConfig.Protocol);
            Assert.True(c1.Config.IsEnabled);
            Assert.False(c1.Config.IsEcho);
            Assert.Equal(SvsType.PSONSS, config.Svs.Config.SvsType);
            // The DVL value is kept as its raw text under its key.
            Assert.Equal("0.002", config.Dvl.Settings["LATENCY"]);
        }

        [Fact]
        public void UnknownParityIsRefused()
        {
            var config = new LodestarConfig(new NoLink());
            Assert.Throws<ArgumentOutOfRangeException>(() => config.ParseConfig("OP 1 SER 19200 8 X 1"));
        }
    }
}
