/*
 * Presents an AsyncTcpServer built from a TcpListener as a StreamResource. Its
 * TcpServerDataReceivedEventArgs are relayed unchanged as DataReceived, and DataTransmitted is
 * raised after each Write. Receiving runs between BeginReceive, which starts the server and hooks
 * its event, and EndReceive, which unhooks and stops it.
 */
using System.Net.Sockets;
using ElleVo.Common.Time;

namespace ElleVo.IODevice.IO
{
    public class TcpServerAdapter : StreamResource
    {
        private AsyncTcpServer asyncTcpServer;

        public TcpServerAdapter(TcpListener listener)
        {
            asyncTcpServer = new AsyncTcpServer(listener);
        }

        /// <summary>
        /// Descriptive (human readable) name
        /// </summary>
        public override string DisplayName => "TCP Server IO";

        /// <summary>
        /// Updates the adapter with a new <see cref="TcpListener"/> to communicate with
        /// </summary>
        /// <param name="listener"></param>
        public void Update(TcpListener listener)
        {
            // The old server is stopped but the new one is not started, so BeginReceive must be
            // called again to resume receiving.
            if (asyncTcpServer != null)
            {
                EndReceive();
                asyncTcpServer = null;
            }

            asyncTcpServer = new AsyncTcpServer(listener);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            asyncTcpServer.Write(buffer, offset, count);
            // The timestamp is taken after the server's Write returns.
            NotifyDataTransmitted(TimeController.SystemNow, buffer, offset, count);
        }

        public override void BeginReceive()
        {
            asyncTcpServer.Start();
            // Removing before adding keeps a single subscription when BeginReceive is called more
            // than once.
            asyncTcpServer.DataReceived -= OnAsyncTcpServerDataReceived;
            asyncTcpServer.DataReceived += OnAsyncTcpServerDataReceived;
        }

        public override void EndReceive()
        {
            asyncTcpServer.DataReceived -= OnAsyncTcpServerDataReceived;
            asyncTcpServer.Stop();
        }

        private void OnAsyncTcpServerDataReceived(object sender, TcpServerDataReceivedEventArgs e)
        {
            OnDataReceived(e);
        }

        #region Dispose Pattern

        public override void Dispose()
        {
            // Stops and drops the server. Receiving or writing again requires Update with a new
            // listener first.
            EndReceive();
            asyncTcpServer = null;
        }

        #endregion
    }
}
