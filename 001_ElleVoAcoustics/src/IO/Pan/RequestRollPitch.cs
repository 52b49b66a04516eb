using System.Linq;

namespace ElleVo.Acoustics.IO.Pan
{
    /// <summary>
    /// Represents a request to get the roll and pitch data for a transponder
    /// </summary>
    public class RequestRollPitch : PanRequest
    {
        private string address;
        /// <summary>
        /// Create a new instance of RollPitchRequest
        /// </summary>
        /// <param name="address">the address of the transponder that we wish to get the roll and pitch from</param>
        public RequestRollPitch(string address)
        {
            this.address = address;
        }
        /// <summary>
        /// Get the description for the request
        /// </summary>
        public override string Description
        {
            get
            {
                return "Request Roll/Pitch";
            }
        }

        /// <summary>
        /// Get the command string
        /// </summary>
        /// <returns></returns>
        public override string GetRequestString()
        {
            // The reply to this command is expected to start with CRP, the prefix
            // PanResponseFactory maps to RollPitchResponse.
            return string.Format("CRP{0}", this.address);
        }
    }
}
