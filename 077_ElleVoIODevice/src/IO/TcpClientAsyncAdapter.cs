using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common.Time;
using ElleVo.IODevice.IO;

namespace ElleVo.IODevice.IO
{
    /// <summary>
    /// StreamResource Adapter for TcpClient that performs an async read, with the async response
    /// coming in the <see cref="StreamResource.DataReceived"/> event. The class also allows the read
    /// buffer size to range from 5kb to 10Mb Bytes. This helps to reduce the number packet drops at
    /// high data rates.
    /// <see cref="TcpClientAdapter"/> 
    /// </summary>
    internal class TcpClientAsyncAdapter : StreamResource, IConfigurableStreamResource
    {
        /// <summary>
        /// Requested sizes are clamped. For example, 1000 becomes 5120 and 20 MB becomes 10485760.
        /// </summary>
        private const int MinBufferSize = 5 * 1024;
        private const int MaxBufferSize = 10 * 1024 * 1024;
        // Asynchronous read buffer
        byte[] readBuffer = new byte[16 * 1024];

        // Enable dynamic adjustment of the receive buffer size.
        public void SetReceiveBufferSize(int size)
        {
            if (size < MinBufferSize)
            {
                size = MinBufferSize;
            }
            else if (size > MaxBufferSize)
            {
                size = MaxBufferSize;
            }

            // The default is 16 KB until this is called.
            readBuffer = new byte[size];
        }

        TcpClient tcpClient;
        NetworkStream networkStream;

        /// <summary>
        /// Descriptive (human readable) name
        /// </summary>
        public override string DisplayName => "TCP Client IO";

        /// <summary>
        /// Modifies the underlying TCP client and the stream for reset
        /// </summary>
        /// <param name="client"></param>
        public void UpdateClient(TcpClient client)
        {
            // The previous client and stream are closed before the new one is adopted. This ends
            // the old read loop through an exception that the loop swallows.
            if (tcpClient != null)
            {
                tcpClient.Close();
                networkStream.Dispose();
            }

            tcpClient = client;
            // GetStream needs a connected client, so this must only be called after the connect
            // has succeeded.
            networkStream = tcpClient.GetStream();
            Task.Run(() => ReadAsync(client, networkStream));
        }

        /// <summary>
        /// All exceptions are caught inside because an async void method has no caller to receive
        /// them. The loop ends on a zero-byte read or on any failure.
        /// </summary>
        private async void ReadAsync(TcpClient client, System.IO.Stream ns)
        {
            try
            {
                // Cancelling closes the stream, which ends a pending read even if the stream does
                // not honour the token.
                using (var cts = new CancellationTokenSource())
                using (var closeReg = cts.Token.Register(ns.Close))
                {
                    while (true)
                    {
                        // A ReceiveTimeout of 0 means no timeout. CancelAfter is restarted before
                        // every read, so the limit applies per read. For example, with 3000, three
                        // silent seconds close the stream.
                        if (tcpClient.ReceiveTimeout != 0)
                        {
                            cts.CancelAfter(tcpClient.ReceiveTimeout);
                        }

                        int bytesRead = await ns.ReadAsync(readBuffer, 0, readBuffer.Length, cts.Token);
                        // A zero-byte read means the peer closed the connection.
                        if (bytesRead <= 0)
                        {
                            client.Close();
                            return;
                        }

                        TimeSpan sysTime = TimeController.SystemNow;
                        // The event args hold readBuffer itself, which the next read overwrites.
                        // Handlers that keep the data must copy it before returning.
                        OnDataReceived(new TcpServerDataReceivedEventArgs(sysTime, client, readBuffer, 0, bytesRead));

                        RxByteCount += bytesRead;
                        LastRxTime = sysTime;
                    }
                }
            }
            catch (TimeoutException)
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes a specified number of bytes to the stream
        /// </summary>
        /// <param name="buffer">The byte array that contains the data to write</param>
        /// <param name="offset">The zero-based byte offset in buffer at which to begin writing</param>
        /// <param name="count">The number of bytes to write</param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            // This requires UpdateClient to have run. Stream exceptions reach the caller, and the
            // counters change only after a complete write.
            networkStream.Write(buffer, offset, count);

            TxByteCount += count;
            LastTxTime = TimeController.SystemNow;

            NotifyDataTransmitted(TimeController.SystemNow, buffer, offset, count);
        }

        #region Dispose Pattern

        public override void Dispose()
        {
            if (tcpClient != null)
            {
                tcpClient.Close();
                networkStream.Dispose();

                tcpClient = null;
            }
        }

        #endregion
    }
}
