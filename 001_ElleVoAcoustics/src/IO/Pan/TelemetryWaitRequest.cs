using System;
using System.Linq;

namespace ElleVo.Acoustics.IO.Pan
{
    /// <summary>
    /// Represents a request for the telemetry wait time.
    /// </summary>
    public class TelmetryWaitRequest : PanRequest
    {
        private TimeSpan waitTime;
        /// <summary>
        /// Create a new instance of TelmetryWaitRequest
        /// </summary>
        /// <param name="waitTime">the suggessted telemetry wait time</param>
        public TelmetryWaitRequest(TimeSpan waitTime)
        {
            this.waitTime = waitTime;
        }
        /// <summary>
        /// Get the description for the request
        /// </summary>
        public override string Description
        {
            get
            {
                return "Telmetry Wait";
            }
        }

        /// <summary>
        /// Get the command string
        /// </summary>
        /// <returns></returns>
        public override string GetRequestString()
        {
            // Fractional seconds are truncated. For example, 90.9 s sends "TW90".
            return string.Format("TW{0}",(int)this.waitTime.TotalSeconds);
        }
    }

    /// <summary>
    /// Represents a response for the telemetry wait time.
    /// </summary>
    public class TelemetryWaitResponse : PanResponse
    {
        /// <summary>
        /// Creates a new instance of <see cref="TelemetryWaitResponse"/> from a response.
        /// </summary>
        /// <param name="response">the response from the device</param>
        /// <param name="systemTime">the system time when the response time recieved</param>
        public TelemetryWaitResponse(string response, TimeSpan systemTime) : base(response, systemTime)
        {
            // Drops the two-letter TW prefix. For example, "TW30" gives "30" and then a WaitTime
            // of 30 s.
            string time = response.Substring(2, response.Length - 2);
            int value;
            // A non-numeric remainder leaves WaitTime null and the state at its default.
            if (!string.IsNullOrWhiteSpace(time) && int.TryParse(time, out value))
            {
                this.WaitTime = TimeSpan.FromSeconds(value);
                ResponeState = ResponeState.Ok;
            }
        }
        /// <summary>
        /// Get the wait time
        /// </summary>
        public TimeSpan? WaitTime { get; protected set; }
    }
}
