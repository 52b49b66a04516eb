/*
 * Runs a UDP channel with UdpDataTransport on a loopback port and sends one group 7 record as two
 * datagrams, the first led by non-record bytes. The transport has to drop the bytes before "$GRP",
 * join the two parts and raise DataReceived with the whole record, which Group7 then decodes.
 * Start on the channel comes before BeginReceive, and the finally block ends receiving and stops
 * the channel whatever the assertions do.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ElleVo.IO.PosMv.Models;
using ElleVo.IODevice.IO;
using Xunit;
using static ElleVo.IO.PosMv.Tests.PosMvRecords;

namespace ElleVo.IO.PosMv.Tests
{
    public class UdpDataTransportTests
    {
        [Fact]
        public void DatagramsComeOutAsWholeGroupRecords()
        {
            // As the device builds it (a UDP channel, the group transport on its stream), on a free
            // loopback port rather than the unit's 5602.
            int port;
            // Binding a probe to port 0 lets the system pick a free port; the probe is disposed
            // before the channel binds that number.
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            var channel = new UdpIOChannel(new IPEndPoint(IPAddress.Loopback, port));
            var transport = new UdpDataTransport(channel.StreamResource);
            var records = new BlockingCollection<byte[]>();
            // Only the Offset..Count slice of e.Data is the record, so that slice is copied out
            // for the assertions.
            transport.DataReceived += (s, e) => records.Add(e.Data.Skip(e.Offset).Take(e.Count).ToArray());
            channel.Start();
            transport.BeginReceive();
            try
            {
                var record = Record(7, w => { w.Write(12u); w.Write((byte)TimeSynchronizationStatus.FullySynchronized); });
                var junk = Encoding.ASCII.GetBytes("$MSG");
                using (var sender = new UdpClient())
                {
                    var target = new IPEndPoint(IPAddress.Loopback, port);
                    // Bytes before "$GRP" are dropped; the record is split over two datagrams.
                    foreach (var part in new[] { junk.Concat(record.Take(10)).ToArray(), record.Skip(10).ToArray() })
                    {
                        sender.Send(part, part.Length, target);
                        // The pause spaces the two sends out in time, so the transport sees two
                        // separate parts to join.
                        Thread.Sleep(20);
                    }
                }

                // TryTake waits up to 5 s; false means no whole record came out.
                Assert.True(records.TryTake(out var received, TimeSpan.FromSeconds(5)));
                Assert.Equal(record, received);
                var group7 = new Group7(new Packet(received));
                Assert.Equal(12u, group7.PPSCount);
                Assert.Equal(TimeSynchronizationStatus.FullySynchronized, group7.TimeSynchronizationStatus);
            }
            finally
            {
                transport.EndReceive();
                channel.Stop();
            }
        }
    }
}
