using System;
using System.Threading;
using ElleVo.Common.Events;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    /// <summary>
    /// A command sent to a 6G transceiver (SCL). The transceiver writes GetRequestString, hands
    /// each reply whose command matches CommandId to SetResponse until it returns true, and sends
    /// again (up to RetryAttempts) while RequiresRetry is true, within Timeout.
    /// </summary>
    public abstract class G6TransceiverRequest
    {
        public abstract string Description { get; }

        public abstract string CommandId { get; }

        /// <summary>
        /// How long the transceiver waits for the reply.
        /// </summary>
        public TimeSpan Timeout { get; set; }

        /// <summary>
        /// How many times the request is sent again while RequiresRetry is true.
        /// </summary>
        public int RetryAttempts { get; set; }

        public CancellationToken CancellationToken { get; set; }

        public IProgress<CommandProgress> Progress { get; set; }

        public abstract string GetRequestString();

        /// <summary>
        /// Takes a reply; returns true when the request is complete.
        /// </summary>
        public abstract bool SetResponse(G6TransceiverResponse response);

        public abstract bool RequiresRetry();

        /// <summary>
        /// Raised for each reply that a request passes on while it is still running (one per cycle
        /// of an interrogation).
        /// </summary>
        public event EventHandler<EventArgs<G6TransceiverResponse>> Received;

        protected void NotifyReceived(G6TransceiverResponse response)
        {
            Received?.Invoke(this, new EventArgs<G6TransceiverResponse>(response));
        }
    }
}
