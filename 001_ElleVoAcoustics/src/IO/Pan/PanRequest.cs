using ElleVo.Common.Time;
using ElleVo.IODevice.IO;
using System;
using System.Linq;
using System.Text;

namespace ElleVo.Acoustics.IO.Pan
{
    /// <summary>
    /// Represents a request that can be sent to an external device and it knows
    /// how to handle the response
    /// </summary>
    public abstract class PanRequest :IPanMessage
    {
        /// <summary>
        /// The human readable name of this request
        /// </summary>
        public abstract string Description { get; }

        /// <summary>
        /// Get the raw string to send over to the device
        /// </summary>
        /// <returns></returns>
        public abstract string GetRequestString();

        /// <summary>
        /// parameterless ctor is require for serialization.
        /// </summary>
        public PanRequest()
        {
        }


        /// <summary>
        /// The command/data
        /// </summary>
        public string Data
        {
            // Any exception from GetRequestString is swallowed and shown as "invalid", so Data
            // never throws.
            get
            {
                try
                {
                    return this.GetRequestString();
                }
                catch
                {
                    return "invalid";
                }
            }
        }
        /// <summary>
        /// Get the time that the request was transmitted
        /// </summary>
        public TimeSpan MessageTime { get; protected set; }
        /// <summary>
        /// Indicated whether we have sent the request
        /// </summary>
        public RequestState RequestState { get; protected set; }
        
        /// <summary>
        /// Get the response 
        /// </summary>
        public PanResponse Response { get; protected set; }
        /// <summary>
        /// Set the responce. This is called once the device has responded to the request over the data port.
        /// </summary>
        /// <param name="response">the response from the device</param>
        public virtual void SetResponse(PanResponse response)
        {
            // A reply is matched by its echoed command prefix. For example, a request "CD5"
            // accepts the reply "CD5 ...".
            if(response.Data.StartsWith(this.Data))
            {
                this.Response = response;
            }
            else if(response is NoReply || response is TimedOut)
            {
                this.Response = response;
            }
            else
            {
                // Any other reply is rejected and Response stays unchanged.
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Send the request to the device
        /// </summary>
        /// <param name="dataTransport">the data transport to send the request on.</param>
        /// <returns>true if the data was sent, false otherwise</returns>
        public bool Send(StreamDataTransport dataTransport)
        {
            if (dataTransport != null)
            {
                // Commands go out as ASCII with CR LF framing. Non-ASCII characters are sent as
                // '?'.
                byte[] bytes = Encoding.ASCII.GetBytes(GetRequestString() + "\r\n");
                
                dataTransport.Write(bytes, 0, bytes.Length);
                // The send time is recorded only after Write returns. If Write throws, the state
                // and time keep their previous values.
                this.MessageTime = TimeController.SystemNow;
                this.RequestState = RequestState.Sent;
                return true;
            }
            else
            {
                this.RequestState = RequestState.TxError;
                return false;
            }
        }
    }
}
