/*
 * Holds one accepted TCP connection together with the buffer its reads fill. The constructor
 * rejects a null client or a null buffer.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace ElleVo.IODevice.IO
{
    #region Class Client
    class Client
    {
        #region Instance Constructors
        public Client(TcpClient tcpClient, byte[] buffer)
        {
            if (tcpClient == null)
            {
                throw new ArgumentNullException("tcpClient");
            }
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            this.TcpClient = tcpClient;
            this.Buffer = buffer;

            // Captured once at construction; the as-cast leaves this null when the socket's
            // endpoint is not an IPEndPoint.
            RemoteEndPoint = tcpClient.Client.RemoteEndPoint as IPEndPoint;

        } 
        #endregion

        #region Instance Properties
        public TcpClient TcpClient { get; private set; }

        public IPEndPoint RemoteEndPoint { get; private set; }

        public byte[] Buffer { get; private set; }

        /// <summary>
        /// Fetched from the TcpClient on every access rather than stored.
        /// </summary>
        public NetworkStream NetworkStream { get { return this.TcpClient.GetStream(); } }   
        #endregion
    } 
    #endregion
}
