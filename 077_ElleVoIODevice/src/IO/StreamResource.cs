using System;
using ElleVo.Common.Interfaces;

namespace ElleVo.IODevice.IO
{
    /// <summary>
    /// Base class that represents a generic stream-like resource (e.g. Filestream, TCP Network Stream, Serial Port)
    /// </summary>
    public abstract class StreamResource : IDisposable, IStreamWriter
    {
        /// <summary>
        /// Descriptive (human readable) name
        /// </summary>
        public abstract string DisplayName { get; }

        /// <summary>
        /// Occurs when data is sent to stream
        /// </summary>
        public event EventHandler<RawDataTransmittedEventArgs> DataTransmitted;

        protected void NotifyDataTransmitted(TimeSpan sysTime, byte[] data, int offset, int count)
        {
            // The handler is copied first, so an unsubscribe between the null check and the call
            // cannot leave a null delegate.
            var handler = DataTransmitted;
            if (handler != null)
                handler(this, new RawDataTransmittedEventArgs(sysTime, data, offset, count));
        }

        /// <summary>
        /// Occurs when data is received from a stream when <see cref="BeginReceive"/> is called 
        /// </summary>
        public event EventHandler<RawDataReceivedEventArgs> DataReceived;

        protected void OnDataReceived(RawDataReceivedEventArgs e)
        {
            // Subscribers run synchronously on the thread that received the data, which differs by
            // adapter.
            var handler = DataReceived;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Only derived classes set these statistics, and nothing here resets them.
        /// </summary>
        public long RxByteCount { get; protected set; }
        public TimeSpan LastRxTime { get; protected set; }

        public long TxByteCount { get; protected set; }
        public TimeSpan LastTxTime { get; protected set; }

        public int ErrorCount { get; protected set; }
        public string LastError { get; protected set; }
        public TimeSpan LastErrorTime { get; protected set; }

        /// <summary>
        /// Writes a specified number of bytes to the stream
        /// </summary>
        /// <param name="buffer">The byte array that contains the data to write</param>
        /// <param name="offset">The zero-based byte offset in buffer at which to begin writing</param>
        /// <param name="count">The number of bytes to write</param>
        public abstract void Write(byte[] buffer, int offset, int count);

        /// <summary>
        /// Starts the stream to receive data (and hence begin raising DataReceived events)
        /// </summary>
        public virtual void BeginReceive()
        {
        }

        /// <summary>
        /// Stops the stream from receiving data
        /// </summary>
        public virtual void EndReceive()
        {
        }

        /// <summary>
        /// Each adapter releases its own transport.
        /// </summary>
        public abstract void Dispose();
    }
}
