/*
 * Base for byte transports. Derived classes report incoming and outgoing bytes through the
 * protected Notify methods, which raise DataReceived and DataTransmitted to subscribers.
 * BeginReceive and EndReceive do nothing unless overridden.
 */
using System;

namespace ElleVo.IODevice.IO
{
    public abstract class DataTransport : System.IDisposable
    {
        public abstract void Dispose ();

        protected abstract void Dispose ( bool disposing );

        protected DataTransport ()
        {
        }

        public event EventHandler<RawDataReceivedEventArgs> DataReceived;

        protected void NotifyDataReceived ( RawDataReceivedEventArgs e )
        {
            // The delegate is copied first so that a subscriber removed on another thread between
            // the null check and the call cannot cause a NullReferenceException.
            var handler = DataReceived;
            if ( handler != null )
                handler ( this, e );
        }

        public event EventHandler<RawDataTransmittedEventArgs> DataTransmitted;

        protected void NotifyDataTransmitted (TimeSpan sysTime, byte [] data, int offset, int count)
        {
            EventHandler<RawDataTransmittedEventArgs> handler = DataTransmitted;
            if ( handler != null )
                handler ( this, new RawDataTransmittedEventArgs( sysTime, data, offset, count ) );
        }

        public virtual void BeginReceive ()
        {
        }

        public virtual void EndReceive ()
        {
        }
    }
}
