/*
 * Carries a time received over the network as an IMessageUtc: the local system time of receipt,
 * the UTC time it held, and a text description.
 */
using System;
using System.Text;
using ElleVo.Common;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.TimeSync.NetworkService
{
    internal class NetworkMessageUtc : IMessageUtc
    {
        public NetworkMessageUtc(TimeSpan systemTime, DateTime messageUtc, string message)
        {
            SystemTime = systemTime;
            MessageUtc = messageUtc;
            // Stored as ASCII bytes, so each non-ASCII character in the text becomes '?'.
            Data = Encoding.ASCII.GetBytes(message);
        }

        public TimeSpan SystemTime { get; }

        public DateTime MessageUtc { get; }

        public byte[] Data { get; }
    }
}
