using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using ElleVo.Common.Time;

namespace ElleVo.IODevice.IO
{
    #region Class AsyncTcpServer
    /// <summary>
    /// Provides an evented TCP server.
    /// </summary>
    public class AsyncTcpServer
    {
        #region Instance Variables
        /// <summary>
        /// The TCP listener.
        /// </summary>
        private TcpListener tcpListener;

        /// <summary>
        /// A collection of connected clients.
        /// </summary>
        List<Client> clients; 
        #endregion

        #region Instance Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncTcpServer"/> class.
        /// </summary>
        /// <param name="localaddr">An <see cref="IPAddress"/> that represents the local IP address.</param>
        /// <param name="port">The port on which to listen for incoming connection attempts.</param>
        /// <exception cref="ArgumentNullException"><paramref name="localaddr"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="port"/> is not between <see cref="IPEndPoint.MinPort"/> and <see cref="IPEndPoint.MaxPort"/>.</exception>
        public AsyncTcpServer(IPAddress localaddr, int port)
            : this()
        {
            this.tcpListener = new TcpListener(localaddr, port);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncTcpServer"/> class.
        /// </summary>
        /// <param name="localEP"> An<see cref="IPEndPoint"/> that represents the local endpoint to which to bind the listener <see cref="Socket"/>.</param>
        /// <exception cref="ArgumentNullException"><paramref name="localEP"/> is null.</exception>
        public AsyncTcpServer(IPEndPoint localEP)
            : this()
        {
            this.tcpListener = new TcpListener(localEP);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncTcpServer"/> class.
        /// </summary>
        /// <param name="tcpListener">The <see cref="TcpListener"/> with which to listen for incoming connection requests.</param>
        /// <exception cref="ArgumentNullException"><paramref name="tcpListener"/> is null.</exception>
        public AsyncTcpServer(TcpListener tcpListener)
            : this()
        {
            this.tcpListener = tcpListener;
        }
        List<Client> errorClients = new List<Client>();

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncTcpServer"/> class.
        /// </summary>
        AsyncTcpServer()
        {
            // Encoding.Default is the system ANSI code page, so Write(string) output depends on
            // the machine.
            this.Encoding = Encoding.Default;
            this.clients = new List<Client>();
        }
        #endregion

        #region Instance Properties
        /// <summary>
        /// Gets or sets the encoding.
        /// </summary>
        /// <value>The encoding.</value>
        public Encoding Encoding { get; set; }

        /// <summary>
        /// Lazily lists the live list without locking, so a client that connects while it is being
        /// enumerated can throw.
        /// </summary>
        public IEnumerable<TcpClient> TcpClients
        {
            get
            {
                foreach (var client in clients)
                {
                    yield return client.TcpClient;
                }
            }
        } 
        #endregion

        #region Instance Methods
        /// <summary>
        /// Starts listening for incoming connection requests.
        /// </summary>
        /// <exception cref="SocketException">An error occurred while trying to access the socket.</exception>
        /// <exception cref="ObjectDisposedException">The underlying <see cref="Socket"/> has been closed.</exception>
        public void Start()
        {
            this.tcpListener.Start();
            this.tcpListener.BeginAcceptTcpClient(new AsyncCallback(AcceptTcpClientCallback), null);
        }

        /// <summary>
        /// Closes the listener.
        /// </summary>
        public void Stop()
        {
            this.tcpListener.Stop();
            lock (clients)
            {
                foreach (var client in clients)
                {
                    try
                    {
                        // Errors on each disconnect are ignored so one broken client does not stop
                        // the others from being closed.
                        client.TcpClient.Client.Disconnect(false);
                    }
                    catch { }
                }
                clients.Clear();
            }
        }

        /// <summary>
        /// Sends data over the network.
        /// </summary>
        /// <param name="data">The data to send.</param>
        public void Write(string data)
        {
            var bytes = Encoding.GetBytes(data);
            this.Write(bytes, 0, bytes.Length);
        }

        public void Write(byte[] bytes)
        {
            Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Sends to every client. Clients whose send fails to start are removed and closed after
        /// the loop, because the list cannot change while it is being enumerated.
        /// </summary>
        public void Write(byte[] bytes, int offset, int count)
        {
            Client[] snapshot;
            lock (clients)
            {
                snapshot = clients.ToArray();
            }
            foreach (var client in snapshot)
            {
                try
                {
                    this.Write(client.TcpClient, bytes, offset, count);
                }
                catch
                {
                    // errorClients is shared by the instance, so Write calls running at the same
                    // time share this list.
                    errorClients.Add(client);
                }
            }
            if (errorClients.Any())
            {
                foreach (var client in errorClients)
                {
                    try
                    {
                        lock (clients)
                        {
                            clients.Remove(client);
                        }
                        client.TcpClient.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
                errorClients.Clear();
            }
        }

        public void Write(TcpClient tcpClient, byte[] bytes, int offset, int count)
        {
            // The write is asynchronous; errors that happen later are ignored in WriteCallback and
            // do not remove the client.
            tcpClient.GetStream().BeginWrite(bytes, offset, count, new AsyncCallback(WriteCallback), tcpClient);
        }

        /// <summary>
        /// Called when we complete writing to the remote host.
        /// </summary>
        /// <param name="result">The result.</param>
        private void WriteCallback(IAsyncResult result)
        {
            try
            {
                var tcpClient = result.AsyncState as TcpClient;
                tcpClient.GetStream().EndWrite(result);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Called when a TcpClient has connected to the socket.
        /// </summary>
        /// <param name="result">The result.</param>
        private void AcceptTcpClientCallback(IAsyncResult result)
        {
            try
            {
                TcpClient tcpClient = this.tcpListener.EndAcceptTcpClient(result);
                // Each client gets its own buffer sized to its socket receive buffer.
                byte[] buffer = new byte[tcpClient.ReceiveBufferSize];
                var client = new Client(tcpClient, buffer);
                lock (clients)
                {
                    this.clients.Add(client);
                }

                client.NetworkStream.BeginRead(client.Buffer, 0, client.Buffer.Length, ReadCallback, client);
                // The next accept is queued after this one succeeds; after an unexpected exception
                // it is queued from the catch.
                this.tcpListener.BeginAcceptTcpClient(new AsyncCallback(AcceptTcpClientCallback), null);
            }
            catch (ObjectDisposedException)
            {
              // Server closed
            }
            catch
            {
                try
                {
                    this.tcpListener.BeginAcceptTcpClient(new AsyncCallback(AcceptTcpClientCallback), null);
                }
                catch { }
            }
        }

        /// <summary>
        /// Called when we have read data from a client.
        /// </summary>
        /// <param name="result">The result.</param>
        private void ReadCallback(IAsyncResult result)
        {
            var client = result.AsyncState as Client;
            if (client == null) return;

            try
            {
                var networkStream = client.NetworkStream;
                int read = networkStream.EndRead(result);
                // Zero bytes means the peer closed; the client is removed from the list but its
                // TcpClient is not closed.
                if (read == 0)
                {
                    lock (clients)
                    {
                        this.clients.Remove(client);
                    }
                    return;
                }

                var timestamp = TimeController.SystemNow;
                // The handler gets the client's buffer, which is reused by the next read, so
                // listeners must copy the data before returning.
                NotifyDataReceived(new TcpServerDataReceivedEventArgs(timestamp, client.TcpClient, client.Buffer, 0, read));

                // A read error ends this client's read loop, but the client stays in the list
                // until a write fails.
                networkStream.BeginRead(client.Buffer, 0, client.Buffer.Length, ReadCallback, client);
            }
            catch (Exception ex)
            {
                Trace.Write($"TCP Read error: {ex.Message}");
            }
        }
        #endregion

        #region Events

        #region DataReceived
        /// <summary>
        /// Occurs when the remote host has sent data to us.
        /// </summary>
        public event EventHandler<TcpServerDataReceivedEventArgs> DataReceived;

        private void NotifyDataReceived(TcpServerDataReceivedEventArgs e)
        {
            EventHandler<TcpServerDataReceivedEventArgs> handler = this.DataReceived;
            if (handler != null)
            {
                try
                {
                    // Handler exceptions are swallowed so they cannot break the read loop.
                    handler(this, e);
                }
                catch { }
            }
        }    
        #endregion

        #endregion
    }
    #endregion
}
