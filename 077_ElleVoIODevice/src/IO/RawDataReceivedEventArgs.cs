/*
 * Event arguments for received bytes: the slice of Data given by Offset and Count, stamped with a
 * system time that UtcTime converts on every read. Subclasses add the source, which is a UDP
 * remote endpoint, a WebSocket or a TCP server's client, while file-read args add nothing.
 * DataFactory chooses the text type by which subclass it receives.
 */
using System;
using ElleVo.Common.Time;

namespace ElleVo.IODevice.IO
{
    public class RawDataReceivedEventArgs : EventArgs , ICloneable
    {
        /// <summary>
        /// Only data is checked; offset and count are stored as given.
        /// </summary>
        public RawDataReceivedEventArgs ( TimeSpan sysTime, byte [] data, int offset, int count )
        {
            if ( data == null )
                throw new ArgumentNullException ( "data" );

            SysTime = sysTime;
            Data = data;
            Offset = offset;
            Count = count;
        }

        public object Sender { get; set; }

        public TimeSpan SysTime { get; protected set; }

        public DateTime UtcTime
        {
            get { return TimeController.UtcFromSystem ( SysTime ); }
        }

        public byte [] Data { get; private set; }

        public int Offset { get; private set; }

        public int Count { get; private set; }

        /// <summary>
        /// Changes this instance in place and returns it, so one args object can be refilled and
        /// passed on. Clone it first if the original must keep its bytes.
        /// </summary>
        public RawDataReceivedEventArgs WithData ( byte [] data, int offset, int count )
        {
            Data = data;
            Offset = offset;
            Count = count;
            return this;
        }

        public RawDataReceivedEventArgs WithData( byte[] data )
        {
            return WithData( data, 0, data.Length );
        }

        /// <summary>
        /// Shallow copy: the clone shares the same Data array, so changes to the bytes show in
        /// both, but WithData on the clone replaces only the clone's reference.
        /// </summary>
        public virtual object Clone ()
        {
            return MemberwiseClone ();
        }

        public override string ToString ()
        {
            return string.Format ( "{0}, {1}", SysTime, System.Text.Encoding.UTF8.GetString ( Data ) );
        }
    }

    public class FileDataReadEventArgs : RawDataReceivedEventArgs
    {
        public FileDataReadEventArgs(TimeSpan sysTime, byte[] data, int offset, int count)
            : base(sysTime, data, offset, count)
        {
        }
    }

    public class UdpDataReceivedEventArgs : RawDataReceivedEventArgs
    {
        public UdpDataReceivedEventArgs ( TimeSpan sysTime, System.Net.IPEndPoint remoteEP, byte [] data, int offset, int count )
            : base ( sysTime, data, offset, count )
        {
            RemoteEP = remoteEP;
        }

        public System.Net.IPEndPoint RemoteEP { get; set; }

        public override string ToString ()
        {
            return string.Format ( "{0}, {1}", base.ToString (), RemoteEP );
        }
    }

    public class WebSocketDataReceivedEventArgs : RawDataReceivedEventArgs
    {
        /// <summary>
        /// maxbytes is stored as Count.
        /// </summary>
        public WebSocketDataReceivedEventArgs(TimeSpan sysTime, WebSocket4Net.WebSocket webSocket, byte [] data, int offset, int maxbytes)
            : base(sysTime, data, offset, maxbytes)
        {
            WebSocket = webSocket;
        }

        public WebSocket4Net.WebSocket WebSocket { get; set; }

        public override string ToString()
        {
            return base.ToString() + ", " + WebSocket.ToString();
        }
    }

    public class TcpServerDataReceivedEventArgs : RawDataReceivedEventArgs
    {
        public TcpServerDataReceivedEventArgs(TimeSpan sysTime, System.Net.Sockets.TcpClient tcpClient, byte[] data, int offset, int count)
            : base(sysTime, data, offset, count)
        {
            TcpClient = tcpClient;
        }
        
        public System.Net.Sockets.TcpClient TcpClient { get; set; }

        public override string ToString()
        {
            return string.Format("{0}, {1}", base.ToString(), TcpClient.Client.RemoteEndPoint);
        }
    }
}
