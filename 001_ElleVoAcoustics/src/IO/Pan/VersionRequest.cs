using System;
using System.Linq;

namespace ElleVo.Acoustics.IO.Pan
{
    /// <summary>
    /// Represents a request for the version string of the device
    /// </summary>
    public class RequestVersion : PanRequest
    {
        /// <summary>
        /// Create a new instance of RequestVersion
        /// </summary>
        public RequestVersion()
        {
        }
        /// <summary>
        /// Get the description for the request
        /// </summary>
        public override string Description
        {
            get
            {
                return "Request version";
            }
        }

        /// <summary>
        /// Get the command string
        /// </summary>
        /// <returns></returns>
        public override string GetRequestString()
        {
            // The reply to this command is matched by PanResponseFactory on the same FV prefix.
            return "FV";
        }
    }

    /// <summary>
    /// Represents the response from the device to a <see cref="RequestVersion"/>
    /// </summary>
    public class VersionResponse : PanResponse
    {
        /// <summary>
        /// Creates a new instance of <see cref="VersionResponse"/> from a response.
        /// </summary>
        /// <param name="response">the response from the device</param>
        /// <param name="systemTime">the system time when the response time recieved</param>
        public VersionResponse(string response, TimeSpan systemTime):base(response, systemTime)
        {
            // Any reply with the FV prefix counts as Ok. The content itself is not checked.
            this.ResponeState = ResponeState.Ok;
        }
    }
}
