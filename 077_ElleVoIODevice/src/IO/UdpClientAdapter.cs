using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ElleVo.Common.Time;

namespace ElleVo.IODevice.IO
{
    /// <summary>
    /// Adapts a UdpClient to StreamResource: each datagram received is raised as one
    /// UdpDataReceivedEventArgs carrying its sender, and Write sends the bytes to every
    /// destination. The client is swapped in by the channel, so the adapter survives restarts.
    /// </summary>
    internal class UdpClientAdapter : StreamResource
    {
        private readonly object sync = new object();
        private UdpClient udpClient;
        private UdpClient loopClient;
        private IReadOnlyList<IPEndPoint> destinations = new IPEndPoint[0];
        private bool receiving;

        public override string DisplayName => "UDP Client IO";

        /// <summary>
        /// Hands the adapter a newly bound client (or null) and the destinations for Write; when
        /// receiving was asked for, reading moves over to the new client.
        /// </summary>
        public void UpdateClient(UdpClient client, IEnumerable<IPEndPoint> remoteEndPoints)
        {
            lock (sync)
            {
                udpClient = client;
                destinations = new List<IPEndPoint>(remoteEndPoints ?? new IPEndPoint[0]);
                EnsureReceiveLoop();
            }
        }

        public override void BeginReceive()
        {
            lock (sync)
            {
                receiving = true;
                EnsureReceiveLoop();
            }
        }

        /// <summary>
        /// Datagrams that arrive from now on are read and dropped until BeginReceive.
        /// </summary>
        public override void EndReceive()
        {
            lock (sync)
            {
                receiving = false;
            }
        }

        /// <summary>
        /// One read loop per client, started only once receiving is asked for, so a client that
        /// the caller reads itself (StartWithoutReceive) is left alone. Called under the lock.
        /// </summary>
        private void EnsureReceiveLoop()
        {
            if (receiving && udpClient != null && !ReferenceEquals(loopClient, udpClient))
            {
                UdpClient client = udpClient;
                loopClient = client;
                Task.Run(() => ReceiveLoop(client));
            }
        }

        private bool IsCurrent(UdpClient client)
        {
            lock (sync)
            {
                return ReferenceEquals(client, udpClient);
            }
        }

        private async Task ReceiveLoop(UdpClient client)
        {
            try
            {
                while (IsCurrent(client))
                {
                    UdpReceiveResult result;
                    try
                    {
                        result = await client.ReceiveAsync().ConfigureAwait(false);
                    }
                    catch (ObjectDisposedException)
                    {
                        // The channel closed the client.
                        return;
                    }
                    catch (SocketException ex)
                    {
                        LastError = ex.Message;
                        LastErrorTime = TimeController.SystemNow;
                        ErrorCount++;
                        // An ICMP port-unreachable from an earlier send shows up as a reset on the
                        // next receive; the socket itself is still usable.
                        if (ex.SocketErrorCode == SocketError.ConnectionReset)
                        {
                            continue;
                        }

                        return;
                    }

                    bool raise;
                    lock (sync)
                    {
                        raise = receiving && ReferenceEquals(client, udpClient);
                    }

                    if (!raise)
                    {
                        continue;
                    }

                    TimeSpan sysTime = TimeController.SystemNow;
                    byte[] data = result.Buffer;
                    OnDataReceived(new UdpDataReceivedEventArgs(sysTime, result.RemoteEndPoint, data, 0, data.Length));
                    RxByteCount += data.Length;
                    LastRxTime = sysTime;
                }
            }
            finally
            {
                lock (sync)
                {
                    if (ReferenceEquals(loopClient, client))
                    {
                        loopClient = null;
                    }
                }
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            UdpClient client;
            IReadOnlyList<IPEndPoint> targets;
            lock (sync)
            {
                client = udpClient;
                targets = destinations;
            }

            TimeSpan sysTime = TimeController.SystemNow;
            if (client == null)
            {
                ErrorCount++;
                LastError = "Invalid write operation. The UDP client is closed.";
                LastErrorTime = sysTime;
                return;
            }

            byte[] datagram = buffer;
            if (offset != 0 || count != buffer.Length)
            {
                datagram = new byte[count];
                Buffer.BlockCopy(buffer, offset, datagram, 0, count);
            }

            foreach (IPEndPoint target in targets)
            {
                try
                {
                    client.Send(datagram, count, target);
                    TxByteCount += count;
                    LastTxTime = sysTime;
                }
                catch (Exception ex)
                {
                    ErrorCount++;
                    LastError = ex.Message;
                    LastErrorTime = sysTime;
                }
            }

            NotifyDataTransmitted(sysTime, buffer, offset, count);
        }

        /// <summary>
        /// Stops raising data; the client belongs to the channel, which closes it.
        /// </summary>
        public override void Dispose()
        {
            EndReceive();
        }
    }
}
