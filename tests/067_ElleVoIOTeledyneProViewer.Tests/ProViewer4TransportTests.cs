/*
 * Checks that ProViewer4DataTransport, fed by a stub stream, frames a message that sits at a
 * nonzero offset inside a larger buffer. The transport is expected to raise DataReceived with
 * exactly the message bytes.
 */
using System;
using System.Linq;
using ElleVo.IODevice.IO;
using ElleVo.IO.TeledyneProViewer.ProViewerX;
using Xunit;

namespace ElleVo.IO.TeledyneProViewer.Tests
{
    public class ProViewer4TransportTests
    {
        /// <summary>
        /// Receive pushes a chunk through the protected OnDataReceived as if it came from the
        /// device. Write and Dispose do nothing.
        /// </summary>
        private class Stream : StreamResource
        {
            public override string DisplayName => "Test";
            public override void Write(byte[] buffer, int offset, int count) { }
            public override void Dispose() { }
            public void Receive(RawDataReceivedEventArgs e) => OnDataReceived(e);
        }

        [Fact]
        public void MessageAtNonZeroOffsetIsFramedWhole()
        {
            // A 16-byte message (big-endian length 16, sync bytes at 4, 5, 14 and 15) behind
            // twenty bytes that are not part of the chunk.
            var message = new byte[] { 0, 0, 0, 16, 0x12, 0, 1, 2, 3, 4, 5, 6, 7, 8, 0x7B, 0x22 };
            var chunk = new byte[20].Concat(message).ToArray();
            var stream = new Stream();
            var transport = new ProViewer4DataTransport(stream);
            RawDataReceivedEventArgs received = null;
            transport.DataReceived += (s, e) => received = e;
            transport.BeginReceive();

            // The message starts at offset 20 and is 16 bytes long. Reading from index 0 instead
            // would take the leading zeros as the message length.
            stream.Receive(new RawDataReceivedEventArgs(TimeSpan.Zero, chunk, 20, message.Length));

            Assert.NotNull(received);
            Assert.Equal(message, received.Data);
        }
    }
}
