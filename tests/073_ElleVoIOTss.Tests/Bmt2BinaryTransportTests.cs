/*
 * Checks that Bmt2BinaryTransport frames only the valid window of a pushed buffer. A stub
 * StreamResource pushes part of a reused buffer into the transport, which is created through its
 * non-public constructor. Each frame raised by DataReceived is copied out, and the test checks
 * that only the frame inside the pushed offset and count is emitted, and that RxByteCount counts
 * just those bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.IODevice.IO;
using Xunit;

namespace ElleVo.IO.Tss.Tests
{
    public class Bmt2BinaryTransportTests
    {
        private sealed class ChunkSource : StreamResource
        {
            public override string DisplayName => "test";

            public void Push(byte[] bytes, int offset, int count)
            {
                OnDataReceived(new RawDataReceivedEventArgs(TimeSpan.Zero, bytes, offset, count));
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
            }

            public override void Dispose()
            {
            }
        }

        [Fact]
        public void OnlyTheValidWindowOfAReusedBufferIsFramed()
        {
            // A frame (126, 24 bytes, 126) sits at offset 5 of a reused buffer whose stale tail
            // still holds a whole earlier frame.
            var frame = new byte[] { 126 }.Concat(Enumerable.Range(1, 24).Select(i => (byte)i)).ToArray();
            // Layout: 5 zero bytes, then the 25-byte frame at 5-29 and a 126 at 30. A stale copy
            // of the frame's 24 data bytes and another 126 follow, making 56 bytes in all.
            var buffer = new byte[5].Concat(frame).Concat(new byte[] { 126 }).Concat(frame.Skip(1)).Concat(new byte[] { 126 }).ToArray();
            var source = new ChunkSource();
            // The constructor is non-public, so it is reached by reflection with the source as its
            // only argument.
            var transport = (Bmt2BinaryTransport)Activator.CreateInstance(typeof(Bmt2BinaryTransport),
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new object[] { source }, null);
            var frames = new List<byte[]>();
            // Only the Offset/Count window of e.Data is copied, so each entry holds just the
            // framed bytes.
            transport.DataReceived += (s, e) => frames.Add(e.Data.Skip(e.Offset).Take(e.Count).ToArray());
            transport.BeginReceive();

            // Offset 5 and count 26 cover the opening 126, the 24 data bytes and the closing 126
            // at 30, leaving the stale tail outside.
            source.Push(buffer, 5, 26);

            // The expected frame starts with its opening 126 and leaves out the closing one.
            Assert.Equal(new[] { frame }, frames);
            // The count is the 26 pushed bytes, not the buffer's 56.
            Assert.Equal(26, transport.RxByteCount);
        }
    }
}
