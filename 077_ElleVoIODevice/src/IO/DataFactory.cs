/*
 * Converts between raw bytes and decoded text while keeping track of the peer the data came from
 * or goes to. Received event args and buffer slices are decoded with the caller's encoding into
 * the StringData subtype for their transport. Responses copy the request's peer, and text is
 * encoded back into the BufferData subtype for the same transport. Any subtype the methods don't
 * recognise throws ArgumentOutOfRangeException.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Linq;
using WebSocket4Net;

namespace ElleVo.IODevice.IO
{
    public static class DataFactory
    {
        /// <summary>
        /// Decodes only the Count bytes starting at Offset; for example, Data of 10 bytes with
        /// Offset 2 and Count 3 yields the text of bytes 2 to 4. UDP args keep their remote
        /// endpoint and TCP server args keep their TcpClient. Every other args type, including
        /// WebSocket and file-read args, becomes connectionless text with no peer.
        /// </summary>
        public static StringData Create ( RawDataReceivedEventArgs e, Encoding encoding )
        {
            string data = encoding.GetString ( e.Data, e.Offset, e.Count );

            if ( e is UdpDataReceivedEventArgs )
                return new UdpStringData ( data, e.SysTime, ( e as UdpDataReceivedEventArgs ).RemoteEP );
            if ( e is TcpServerDataReceivedEventArgs )
                return new TcpStringData ( data, e.SysTime, ( e as TcpServerDataReceivedEventArgs ).TcpClient );
            if ( e is RawDataReceivedEventArgs )
                return new ConnectionlessStringData ( data, e.SysTime );

            throw new ArgumentOutOfRangeException ();
        }

        /// <summary>
        /// Same mapping for a BufferData slice, except that the time stamp comes from the caller
        /// rather than from the data.
        /// </summary>
        public static StringData Create ( BufferData bufferData, TimeSpan systemTime, Encoding encoding )
        {
            string data = encoding.GetString ( bufferData.Buffer, bufferData.Offset, bufferData.Count );
            if ( bufferData is ConnectionlessBufferData )
                return new ConnectionlessStringData ( data, systemTime );
            if ( bufferData is UdpBufferData )
                return new UdpStringData ( data, systemTime, ( bufferData as UdpBufferData ).Remote );
            if ( bufferData is TcpBufferData)
                return new TcpStringData ( data, systemTime, ( bufferData as TcpBufferData ).Remote );

            throw new ArgumentOutOfRangeException ();
        }

        /// <summary>
        /// Builds a reply of the same transport kind as the request and copies the request's Remote
        /// (a UDP endpoint or a TCP client), so the reply names the peer the request came from. The
        /// request's own text and time are not used.
        /// </summary>
        public static StringData CreateResponse ( StringData request, string response, TimeSpan systemTime )
        {
            if ( request is UdpStringData )
                return new UdpStringData( response, systemTime, ( request as UdpStringData ).Remote );
            if ( request is TcpStringData )
                return new TcpStringData( response, systemTime, ( request as TcpStringData ).Remote );
            if ( request is ConnectionlessStringData )
                return new ConnectionlessStringData( response, systemTime );

            throw new ArgumentOutOfRangeException ();
        }

        /// <summary>
        /// Covers the whole encoded array and carries no peer; for example, "AB" in UTF-8 gives 2
        /// bytes, Offset 0 and Count 2.
        /// </summary>
        public static BufferData Create ( string data, Encoding encoding )
        {
            byte[] buffer = encoding.GetBytes ( data );
            return new ConnectionlessBufferData ( buffer, 0, buffer.Length );
        }

        /// <summary>
        /// Inverse of the StringData mapping: the whole text is encoded, the slice spans the full
        /// array from 0, and a UDP or TCP peer is carried over unchanged.
        /// </summary>
        public static BufferData Create ( StringData stringData, Encoding encoding )
        {
            byte[] buffer = encoding.GetBytes ( stringData.String );
            if ( stringData is ConnectionlessStringData )
                return new ConnectionlessBufferData ( buffer, 0, buffer.Length );
            if ( stringData is UdpStringData )
                return new UdpBufferData ( buffer, 0, buffer.Length, ( stringData as UdpStringData ).Remote );
            if ( stringData is TcpStringData )
                return new TcpBufferData ( buffer, 0, buffer.Length, ( stringData as TcpStringData ).Remote );

            throw new ArgumentOutOfRangeException ();
        }
    }

    public abstract class StringData 
    {
        public StringData(string data, TimeSpan systemTime)
        {
            String = data;
            SystemTime = systemTime;
        }

        public string String { get; protected set; }
        public TimeSpan SystemTime { get; protected set; }
    }

    public class ConnectionlessStringData : StringData 
    {
        public ConnectionlessStringData(string data, TimeSpan systemTime)
            : base (data, systemTime)
        {
        }
    }

    public class UdpStringData : StringData
    {
        public UdpStringData ( string data, TimeSpan systemTime, IPEndPoint remote )
            : base ( data, systemTime )
        {
            Remote = remote;
        }

        public IPEndPoint Remote { get; protected set; }
    }

    public class TcpStringData : StringData 
    {
        public TcpStringData(string data, TimeSpan systemTime, TcpClient remote)
            : base (data, systemTime)
        {
            Remote = remote;
        }

        public TcpClient Remote { get; protected set; }
    }

    /// <summary>
    /// Describes Count bytes of Buffer starting at Offset. Callers must keep Offset plus Count
    /// within Buffer, because the constructor stores the values without checking them and the
    /// factory decodes exactly that range.
    /// </summary>
    public abstract class BufferData
    {
        public BufferData(byte [] buffer, int offset, int count)
        {
            Buffer = buffer;
            Offset = offset;
            Count = count;
        }

        public byte[] Buffer { get; protected set; }
        public int Offset { get; protected set; }
        public int Count { get; protected set; }
    }

    public class ConnectionlessBufferData : BufferData 
    {
        public ConnectionlessBufferData(byte [] buffer, int offset, int count) : base(buffer, offset, count)
        {
        }
    }

    public class UdpBufferData : BufferData
    {
        public UdpBufferData(byte [] buffer, int offset, int count, IPEndPoint remote) : base(buffer, offset, count)
        {
            Remote = remote;
        }

        public IPEndPoint Remote { get; protected set; }
    }

    public class TcpBufferData : BufferData 
    {
        public TcpBufferData(byte [] buffer, int offset, int count, TcpClient remote)
            : base (buffer, offset, count)
        {
            Remote = remote;
        }

        public TcpClient Remote { get; protected set; }
    }
}
