/*
 * Drives real loopback UDP and TCP channels, a test stream resource and file writers, and checks
 * what comes out the other end. A transport reads from a channel's StreamResource and raises
 * DataReceived with a buffer window, and Collector turns each window into a string queued for the
 * test thread. Order matters: subscribe, start the channel, then begin receiving, and in finally
 * stop receiving before stopping the channel. Further tests round-trip records through text and
 * raw files, and stop a TCP client channel twice.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ElleVo.IODevice.IO;
using Xunit;

namespace ElleVo.IODevice.Tests
{
    /// <summary>
    /// Bytes go in through a channel as the program builds it (channel, then a transport on the
    /// channel's StreamResource, channel started, transport receiving), and the framed sentences
    /// come out of the transport. Everything runs on 127.0.0.1 with bounded waits.
    /// </summary>
    public class TransportTests
    {
        /// <summary>
        /// Bounds the total wait of one Take call, so a missing frame makes the assertion fail
        /// after five seconds instead of hanging the run.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Binding port 0 lets the OS choose a free port; the listener is stopped before returning
        /// so the channel under test can bind that port itself.
        /// </summary>
        private static int FreeTcpPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static int FreeUdpPort()
        {
            // Disposing the probe at the end of the using block releases the port for the channel.
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            }
        }

        /// <summary>
        /// Subscribes in its constructor, before the channel starts, so no early frame is lost; it
        /// decodes only the Offset..Count window of each event's buffer.
        /// </summary>
        private sealed class Collector
        {
            private readonly BlockingCollection<string> frames = new BlockingCollection<string>();

            public Collector(DataTransport transport)
            {
                transport.DataReceived += (s, e) => frames.Add(Encoding.ASCII.GetString(e.Data, e.Offset, e.Count));
            }

            public List<string> Take(int count)
            {
                var list = new List<string>();
                var deadline = DateTime.UtcNow + Wait;
                // Each TryTake waits only for the time left, e.g. 3 s after 2 s have passed. On
                // timeout the list comes back short, and the assertion then shows which frames
                // were missing.
                while (list.Count < count && frames.TryTake(out string frame, Max(deadline - DateTime.UtcNow)))
                {
                    list.Add(frame);
                }

                return list;
            }

            /// <summary>
            /// A negative remaining time is clamped to zero because BlockingCollection.TryTake
            /// throws for negative timeouts other than -1 ms.
            /// </summary>
            private static TimeSpan Max(TimeSpan t) => t < TimeSpan.Zero ? TimeSpan.Zero : t;
        }

        [Fact]
        public void UdpDatagrams_ComeOutAsNewlineFramedSentences()
        {
            int port = FreeUdpPort();
            var channel = new UdpIOChannel(new IPEndPoint(IPAddress.Loopback, port));
            var transport = new AsciiDataTransport(channel.StreamResource, '\n');
            var collector = new Collector(transport);
            // The transport is built on the channel's StreamResource before Start, so bytes
            // arriving right after Start already have a reader.
            channel.Start();
            transport.BeginReceive();
            try
            {
                using (var sender = new UdpClient())
                {
                    var target = new IPEndPoint(IPAddress.Loopback, port);
                    // One sentence split over two datagrams, then two sentences in one datagram.
                    foreach (string part in new[] { "$GPHDT,12", "3.4,T*00\r\n", "$A,1\r\n$B,2\r\n" })
                    {
                        byte[] bytes = Encoding.ASCII.GetBytes(part);
                        sender.Send(bytes, bytes.Length, target);
                        // The pause keeps each part a separate arrival, so the transport must join
                        // a sentence across chunks.
                        Thread.Sleep(20);
                    }
                }

                // "$GPHDT,12" and "3.4,T*00\r\n" merge into one frame, and the third part splits
                // at each '\n'; the terminator stays in the frame.
                Assert.Equal(new[] { "$GPHDT,123.4,T*00\r\n", "$A,1\r\n", "$B,2\r\n" }, collector.Take(3));
            }
            finally
            {
                // Runs even when an assertion fails, so the socket is released for later tests.
                transport.EndReceive();
                channel.Stop();
            }
        }

        [Fact]
        public void TcpServer_ClientBytesComeOutAsNewlineFramedSentences()
        {
            int port = FreeTcpPort();
            var channel = new TcpServerIOChannel(IPAddress.Loopback, port);
            var transport = new AsciiDataTransport(channel.StreamResource, '\n');
            var collector = new Collector(transport);
            channel.Start();
            transport.BeginReceive();
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, port);
                    NetworkStream stream = client.GetStream();
                    foreach (string part in new[] { "$GPHDT,12", "3.4,T*00\r\n", "$A,1\r\n$B,2\r\n" })
                    {
                        byte[] bytes = Encoding.ASCII.GetBytes(part);
                        stream.Write(bytes, 0, bytes.Length);
                        stream.Flush();
                        Thread.Sleep(20);
                    }

                    // Asserted inside the using so the client stays connected while frames are
                    // awaited.
                    Assert.Equal(new[] { "$GPHDT,123.4,T*00\r\n", "$A,1\r\n", "$B,2\r\n" }, collector.Take(3));
                }
            }
            finally
            {
                transport.EndReceive();
                channel.Stop();
            }
        }

        /// <summary>
        /// A stand-in stream resource: the tests push chunks as a channel's adapter would.
        /// </summary>
        private sealed class ChunkSource : StreamResource
        {
            public override string DisplayName => "test";

            public void Push(string text)
            {
                // The whole array becomes the event window: offset 0, length bytes.Length.
                Push(Encoding.ASCII.GetBytes(text));
            }

            public void Push(byte[] bytes)
            {
                OnDataReceived(new RawDataReceivedEventArgs(TimeSpan.Zero, bytes, 0, bytes.Length));
            }

            /// <summary>
            /// Nothing is sent in these tests, so writing and disposing do nothing.
            /// </summary>
            public override void Write(byte[] buffer, int offset, int count)
            {
            }

            public override void Dispose()
            {
            }
        }

        [Fact]
        public void AsciiStartTag_NoiseBeforeTheStartIsDropped()
        {
            var source = new ChunkSource();
            // Frames start at '$' and end at the two bytes "\r\n".
            var transport = new AsciiDataTransport(source, new[] { (byte)'$' }, new[] { (byte)'\r', (byte)'\n' });
            var collector = new Collector(transport);
            transport.BeginReceive();

            // A broken tail of a sentence (no start) and a lone line feed come before the real one.
            source.Push("3.4,T*00\n");
            // The first chunk has no '$', so all of it, including its lone '\n', is dropped;
            // "garbage" before the '$' is dropped too, leaving one frame from '$' through "\r\n".
            source.Push("garbage$GPHDT,1.0,T\r\n");

            Assert.Equal(new[] { "$GPHDT,1.0,T\r\n" }, collector.Take(1));
        }

        [Fact]
        public void BinaryEndBytes_FrameWithoutStartIsDroppedAndFramesSpanChunks()
        {
            var source = new ChunkSource();
            var transport = new BinaryDataTransportEndBytes(source, new byte[] { 0xAA, 0x55 }, new byte[] { 0x0D, 0x0A });
            var frames = new List<byte[]>();
            // Copies just the window, since e.Data may be a buffer larger than the frame.
            transport.DataReceived += (s, e) => frames.Add(e.Data.Skip(e.Offset).Take(e.Count).ToArray());
            transport.BeginReceive();

            // An end sequence without a start (a cut frame), then a frame split over two chunks.
            source.Push(new byte[] { 0x01, 0x02, 0x0D, 0x0A, 0x00, 0xAA });
            // Trace: 01 02 0D 0A ends with no start seen and is dropped, as is 00; 0xAA begins a
            // start that 0x55 completes in the next chunk; 10 20 follow; 0D 0A closes the frame,
            // start and end bytes included.
            source.Push(new byte[] { 0x55, 0x10, 0x20, 0x0D, 0x0A });

            Assert.Single(frames);
            Assert.Equal(new byte[] { 0xAA, 0x55, 0x10, 0x20, 0x0D, 0x0A }, frames[0]);
        }

        [Fact]
        public void BinaryStart_EndingAtChunkEnd_FramesAreWholeAndClean()
        {
            var source = new ChunkSource();
            // The 4 is the whole frame length, start bytes included, as the expected frames of AA
            // 55 plus two bytes show.
            var transport = new BinaryDataTransport(source, new byte[] { 0xAA, 0x55 }, 4);
            var frames = new List<byte[]>();
            transport.DataReceived += (s, e) => frames.Add(e.Data.Skip(e.Offset).Take(e.Count).ToArray());
            transport.BeginReceive();

            // The first start sequence ends exactly at the end of its chunk.
            source.Push(new byte[] { 0x00, 0xAA, 0x55 });
            // Trace: 00 is dropped, AA 55 closes the first chunk, and these two bytes complete
            // that frame; the next chunk is a second complete frame.
            source.Push(new byte[] { 0x01, 0x02 });
            source.Push(new byte[] { 0xAA, 0x55, 0x03, 0x04 });

            Assert.Equal(new[] { new byte[] { 0xAA, 0x55, 0x01, 0x02 }, new byte[] { 0xAA, 0x55, 0x03, 0x04 } }, frames);
        }

        [Fact]
        public void DataFactory_TextComesFromTheValidWindowOnly()
        {
            // A reused read buffer: "$A,1" at offset 2, stale bytes around it.
            byte[] buffer = Encoding.ASCII.GetBytes("xx$A,1old");
            // Window of offset 2 and count 4 over a 9-byte buffer selects exactly "$A,1".
            var e = new RawDataReceivedEventArgs(TimeSpan.Zero, buffer, 2, 4);

            Assert.Equal("$A,1", DataFactory.Create(e, Encoding.ASCII).String);
        }

        [Fact]
        public void TimeTagFile_EachRecordOnItsOwnLine()
        {
            // A unique name per run keeps parallel or repeated runs apart; finally deletes the
            // file.
            string file = Path.Combine(Path.GetTempPath(), "h55_" + Guid.NewGuid().ToString("N") + ".txt");
            try
            {
                using (var writer = new RawTimeStampAsciiWriter(file))
                {
                    // A sentence that carries its own line break, then two records without one.
                    foreach (string record in new[] { "$A,1\r\n", "B", "C" })
                    {
                        writer.AddInputData(Guid.Empty, TimeSpan.FromSeconds(100), Encoding.ASCII.GetBytes(record));
                    }
                }

                string[] lines = File.ReadAllLines(file);
                // Strips everything up to and including the first comma, the writer's prefix,
                // leaving the record. Exactly three lines means the record ending in CRLF got no
                // extra blank line, and B and C each got a break.
                Assert.Equal(new[] { "$A,1", "B", "C" }, lines.Select(l => l.Substring(l.IndexOf(',') + 1)).ToArray());
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void TcpClientChannel_StopAgainAfterTheLoopEnded_DoesNotThrow()
        {
            // No listener on this port, so connecting keeps failing while the loop runs.
            var channel = new TcpClientIOChannel(new IPEndPoint(IPAddress.Loopback, FreeTcpPort()));
            channel.Start();
            Thread.Sleep(300);
            channel.Stop();
            // Lets the connect loop end and release its token source.
            Thread.Sleep(1000);

            // Record.Exception returns null when the call throws nothing.
            Assert.Null(Record.Exception(() => channel.Stop()));
        }

        [Fact]
        public void RawFile_PlayedBack_GivesTheInputSentencesInOrder()
        {
            string file = Path.Combine(Path.GetTempPath(), "h36_" + Guid.NewGuid().ToString("N") + ".raw");
            var sourceId = Guid.NewGuid();
            var source = new RawDataSource { SourceId = sourceId, TypeName = "NMEA", Name = "Gyro" };
            var sentences = new[] { "$HEHDT,10.0,T\r\n", "$HEHDT,10.5,T\r\n", "$HEHDT,11.0,T\r\n" };
            try
            {
                using (var writer = new Raw4dnDataFileWriter(file, source))
                {
                    for (int i = 0; i < sentences.Length; i++)
                    {
                        writer.AddInputData(sourceId, TimeSpan.FromSeconds(100 + i), Encoding.ASCII.GetBytes(sentences[i]));
                        // Output (sent) data is recorded too but is not played back as input.
                        byte[] sent = Encoding.ASCII.GetBytes("$CMD\r\n");
                        // Sent data at half-second times sits between the inputs in the file and
                        // must be left out of playback.
                        writer.AddOutputData(sourceId, TimeSpan.FromSeconds(100.5 + i), sent, 0, sent.Length);
                    }
                }

                var played = new List<RawDataEventArgs>();
                using (var player = new RawDataFilePlayer(new RawDataFileReader(file)))
                {
                    player.RawDataRead += (s, e) => played.Add(e);
                    // Results are read after the using block, so every RawDataRead event has to be
                    // raised by then.
                    player.Play();
                }

                Assert.Equal(sentences, played.Select(e => Encoding.ASCII.GetString(e.Data)).ToArray());
                Assert.All(played, e => Assert.Equal(sourceId, e.SourceId));
                // Only the input times 100, 101 and 102 appear; the output times 100.5, 101.5 and
                // 102.5 are absent.
                Assert.Equal(new[] { 100.0, 101.0, 102.0 }, played.Select(e => e.SysTime.TotalSeconds).ToArray());
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
