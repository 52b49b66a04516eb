using ElleVo.Common.Units;
using System;
using System.Linq;
using System.Globalization;

namespace ElleVo.Acoustics.IO.Pan
{
    /// <summary>
    /// Represents a request to get the depth the current depth
    /// </summary>
    public class RequestDepth : PanRequest
    {
        private string address;
        /// <summary>
        /// Create a new instance of DepthRequest
        /// </summary>
        /// <param name="address">the address of the transponder that we wish to get the depth from</param>
        public RequestDepth(string address)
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
                return "Request Depth";
            }
        }

        /// <summary>
        /// The address
        /// </summary>
        public string Address
        {
            get
            {
                return this.address;
            }
        }
        /// <summary>
        /// Get the command string
        /// </summary>
        /// <returns></returns>
        public override string GetRequestString()
        {
           // A null address gives the bare command "CD".
           return  string.Format("CD{0}", this.address);
        }
    }

    /// <summary>
    /// Represents a response to a <see cref="RequestDepth"/>
    /// </summary>
    public class DepthResponse : PanResponse
    {
        /// <summary>
        /// Creates a new instance of <see cref="DepthResponse"/> from a response.
        /// </summary>
        /// <param name="response">the response from the device</param>
        /// <param name="systemTime">the system time when the response time recieved</param>
        public DepthResponse(string response, TimeSpan systemTime):base(response,systemTime)
        {
            // A NO REPLY marker anywhere in the text wins over parsing.
            if (response.Contains("NO REPLY"))
            {
                this.ResponeState = ResponeState.NoReply;
            }
            else if (response.LastIndexOf("C:") < 0)
            {
                this.Depth = Length.Invalid;
                this.ResponeState = ResponeState.Error;
            }
            else
            {
                // Parses from the last "C:" onward. After splitting, token 1 is the address, token
                // 3 the depth in metres and token 5 the error code.
                string[] split = response.Substring(response.LastIndexOf("C:")).Split(new char[] { ':','=',',',' ', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                this.Address = split[1];
                double depth;
                // Parsing uses the invariant culture, so the decimal separator does not depend
                // on the machine's locale.
                if (double.TryParse(split[3], NumberStyles.Float, CultureInfo.InvariantCulture, out depth))
                {
                    this.Depth =Length.FromMetres(depth);
                }
                else
                {
                    this.Depth = Length.Invalid;
                }

                int errorCode;
                // An unparsable code leaves ErrorCode at 0, so the reply is then reported as Ok.
                if(int.TryParse(split[5], out errorCode))
                {
                    this.ErrorCode = errorCode;
                }

                if (this.ErrorCode == 0)
                {
                    this.ResponeState = ResponeState.Ok;
                }
                else
                {
                    this.ResponeState = ResponeState.Error;
                }
            }
        }

        /// <summary>
        /// Get the transponder address
        /// </summary>
        public string Address { get; protected set; }
        /// <summary>
        ///  Get the depth of the transponder
        /// </summary>
        public Length Depth { get; protected set; }
        /// <summary>
        /// Get the error code. 0 means that no error has occured.
        /// </summary>
        public int ErrorCode { get; protected set; }
    }
}
