using ElleVo.Common.Time;
using System;
using System.Linq;

namespace ElleVo.Acoustics.IO.Pan
{
    /// <summary>
    /// Represents the base code for a response from a device Implementing Pan
    /// </summary>
    public abstract  class PanResponse : IPanMessage
    {
        private TimeSpan messageTime;
        private string data;
        /// <summary>
        /// Create a new instance of a PanResponse.
        /// </summary>
        /// <param name="response"></param>
        /// <param name="systemTime"></param>
        public PanResponse(string response, TimeSpan systemTime)
        {
            // Stored unchanged. Subclasses parse the same string in their constructors.
            this.data = response;
            this.messageTime = systemTime;
        }
        /// <summary>
        /// Get the time the message was created
        /// </summary>
        public TimeSpan MessageTime
        {
            get
            {
                return this.messageTime;
            }
        }
        /// <summary>
        /// Get the conents of the response
        /// </summary>
        public string Data
        {
            get
            {
                return this.data;
            }
        }
        /// <summary>
        /// Get the status of the response. Returns <see cref="ResponeState.Ok"/> if the response contains valid content.
        /// </summary>
        public ResponeState ResponeState { get; protected set; }

    }

    /// <summary>
    /// Represents that a request has timed out without getting a response
    /// </summary>
    public class TimedOut : PanResponse
    {
        /// <summary>
        /// Create a new instance of TimedOut
        /// </summary>
        public TimedOut() : base("Timed out", TimeController.SystemNow)
        {
            // The time is taken at construction, which is when the timeout was detected.
            this.ResponeState = ResponeState.TimedOut;
        }
    }
    /// <summary>
    /// Represents a response from the device
    /// </summary>
    public class NoReply : PanResponse
    {
        /// <summary>
        /// Create a new instance of NoReply
        /// </summary>
        /// <param name="response">The response const</param>
        /// <param name="systemTime"> the system time the response was received</param>
        public NoReply(string response, TimeSpan systemTime) : base(response,systemTime)
        {
            this.ResponeState = ResponeState.NoReply;
        }
    }
    /// <summary>
    /// Represents a response from the device
    /// </summary>
    public class InvalidRequest : PanResponse
    {
        /// <summary>
        /// Create a new instance of InvalidRequest
        /// </summary>
        /// <param name="response">The response const</param>
        /// <param name="systemTime"> the system time the response was received</param>
        public InvalidRequest(string response, TimeSpan systemTime) : base(response,systemTime)
        {
            this.ResponeState = ResponeState.Error;
        }
    }
    /// <summary>
    /// Creates instances of <see cref="PanResponse"/> from strings.
    /// </summary>
    public static class PanResponseFactory
    {
        /// <summary>
        /// Creates a new instance of a <see cref="PanResponse"/> based on the response type.
        /// </summary>
        /// <param name="response">the response string from the device</param>
        /// <param name="systemTime"> the system time of when the response was received</param>
        /// <returns>a new <see cref="PanResponse"/>,or null if the response type could not be identified.</returns>
        public static PanResponse Create(string response, TimeSpan systemTime)
        {
            // Order matters. A '?' anywhere wins over every prefix. The three-letter prefixes CRP
            // and HRP must not be shadowed by a shorter prefix tested earlier. The check is case
            // sensitive.
            if (response.Contains("?"))
                return new InvalidRequest(response, systemTime);
            else if (response.StartsWith("NO REPLY"))
                return new NoReply(response, systemTime);
            else if (response.StartsWith("FV"))
                return new VersionResponse(response, systemTime);
            else if (response.StartsWith("TW"))
                return new TelemetryWaitResponse(response, systemTime);
            else if (response.StartsWith("CD"))
                return new DepthResponse(response, systemTime);
            else if (response.StartsWith("CRP"))
                return new RollPitchResponse(response, systemTime);
            else if (response.StartsWith("HRP"))
                return new HeadingRollPitchResponse(response, systemTime);
            else if (response.StartsWith("BC"))
                return new BatteryCheckResponse(response, systemTime);
            else if (response.StartsWith("TS"))
                return new TransponderStatusResponse(response, systemTime);
            else if (response.StartsWith("DS"))
                return new DisableResponse(response, systemTime);
            else if (response.StartsWith("RD"))
                return new ResetDefaultStatusResponse(response, systemTime);
            else if (response.StartsWith("EC"))
                return new SelectiveEnableCIFResponse(response, systemTime);
            else if (response.StartsWith("EI"))
                return new SelectiveEnableIIFResponse(response, systemTime);
            else if (response.StartsWith("EU"))
                return new SelectiveEnableUSBLResponse(response, systemTime);
            else
                return null;

        }
    }
}
