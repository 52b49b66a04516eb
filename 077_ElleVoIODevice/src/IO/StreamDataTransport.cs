using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using System;

namespace ElleVo.IODevice.IO
{
    /// <summary>
    /// DataTransport object supporting streaming receive and/or transmit.
    /// </summary>
    public abstract class StreamDataTransport : DataTransport, IStreamWriter
    {
        /// <summary>
        /// The transport owns this resource and disposes it when it is replaced or when the
        /// transport is disposed.
        /// </summary>
        private StreamResource _streamResource;

        protected StreamDataTransport(StreamResource streamResource)
        {
            // Every other member uses the resource without a null check until Dispose clears it.
            if (streamResource == null)
            {
                throw new ArgumentNullException("streamResource");
            }

            _streamResource = streamResource;
        }

        public StreamResource StreamResource
        {
            get { return _streamResource; }
        }

        /// <summary>
        /// Total number of receive Messages.
        /// </summary>
        public Int64 RxMessageCount { get; set; }

        /// <summary>
        /// Total number of receive Bytes.
        /// </summary>
        public Int64 RxByteCount { get; set; }

        /// <summary>
        /// Total number of receive overflows.
        /// </summary>
        public Int64 RxOverflowCount { get; set; }

        /// <summary>
        /// Total number of transmit Messages.
        /// </summary>
        public Int64 TxMessageCount { get; set; }

        /// <summary>
        /// Total number of transmit Bytes.
        /// </summary>
        public Int64 TxByteCount { get; set; }

        /// <summary>
        /// The display name of the transport.
        /// </summary>
        public string DisplayName { get; protected set; }

        /// <summary>
        /// The transport identifier.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// When true, writes are silently discarded.
        /// </summary>
        public bool SuspendWrite { get; set; }

        #region Public Methods

        /// <summary>
        /// Sets the stream resource.
        /// </summary>
        /// <param name="streamResource">The new.</param>
        /// <exception cref="System.ArgumentNullException">streamResource</exception>
        public virtual void SetStreamResource(StreamResource streamResource)
        {
            if (streamResource == null)
            {
                throw new ArgumentNullException();
            }

            // Receive is stopped on the current resource before it can be disposed, and restarted
            // at the end on whichever resource is then held.
            EndReceive();

            // Passing the instance already held only restarts receive; disposing it here would
            // leave the transport holding a disposed resource.
            if (_streamResource != streamResource)
            {
                _streamResource.Dispose();
                _streamResource = streamResource;
            }

            BeginReceive();
        }

        /// <summary>
        /// Sends data out the transport. This method should never fail.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="count">The count.</param>
        public virtual void Write(byte[] buffer, Int32 offset, Int32 count)
        {
            // Suspended writes are not notified and do not change the Tx counters.
            if (SuspendWrite)
            {
                return;
            }

            _streamResource.Write(buffer, offset, count);
            // The notification and the counters follow the write, so a write that throws leaves
            // them unchanged.
            NotifyDataTransmitted(TimeController.SystemNow, buffer, offset, count);
            TxByteCount += count;
            // One message is counted per Write call, whatever the byte count.
            TxMessageCount++;
        }

        /// <summary>
        /// Subscribes to the stream resource's received data and starts its receive operation.
        /// </summary>
        public override void BeginReceive()
        {
            // Removing before adding keeps exactly one subscription, so calling BeginReceive twice
            // does not deliver each chunk of data to OnDataReceived twice.
            _streamResource.DataReceived -= OnDataReceived;
            _streamResource.DataReceived += OnDataReceived;
            _streamResource.BeginReceive();
        }

        /// <summary>
        /// Unsubscribes from the stream resource's received data and ends its receive operation.
        /// </summary>
        public override void EndReceive()
        {
            _streamResource.DataReceived -= OnDataReceived;
            _streamResource.EndReceive();
        }

        /// <summary>
        /// Resets all counters to 0.
        /// </summary>
        public void ResetCounters()
        {
            RxMessageCount = 0;
            RxByteCount = 0;
            RxOverflowCount = 0;
            TxMessageCount = 0;
            TxByteCount = 0;
        }

        #endregion //Public Methods

        #region IDisposable

        /// <summary>
        /// Dispose managed and unmanaged objects.
        /// </summary>
        public override void Dispose()
        {
            // Dispose managed and unmanaged resources.
            Dispose(true);

            // Suppress finalization since we're doing our job.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose managed and unmanaged objects.
        /// </summary>
        /// <param name="disposing">Is disposing when true.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A second Dispose finds the field null and does nothing.
                if (_streamResource != null)
                {
                    // Unsubscribing first means the derived handler receives no events from a
                    // disposing resource.
                    _streamResource.DataReceived -= OnDataReceived;
                    _streamResource.Dispose();
                    _streamResource = null;
                }
            }
        }

        #endregion //IDisposable
        
        #region Virtual Methods

        /// <summary>
        /// Called when data is received.
        /// This method will be overridden by derived types.
        /// It is called when the stream resource's DataReceived event is fired. 
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RawDataReceivedEventArgs"/> instance containing the event data.</param>
        protected abstract void OnDataReceived(object sender, RawDataReceivedEventArgs e);

        #endregion //Virtual Methods
    }
}
