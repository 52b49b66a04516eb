/*
 * Base for device commands. Each subclass supplies its command text, Send writes it as one ASCII
 * line and stamps the send time, and SetResponse later attaches the matching reply built by
 * RangerResponseFactory.
 */
using System;
using System.Text;

using ElleVo.Common;
using ElleVo.Common.Time;

namespace ElleVo.Acoustics.IO.RangerControl
{
    using ElleVo.IODevice.IO;

    public abstract class RangerRequest : IRangerMessage
    {
        public abstract string Description { get; }
        public abstract string GetRequestString();        
        public RangerRequest()
        { }

        public string Data
        {
            // Exceptions from GetRequestString are swallowed and "invalid" is returned, so Data
            // never throws.
            get {
                try
                {
                    return GetRequestString();
                }
                catch
                {
                    return "invalid";
                }
            }
        }

        public TimeSpan MessageTime { get; protected set; }
        public RequestState RequestState { get; protected set; }
        public RangerResponse Response { get; protected set; }
        
        public virtual void SetResponse(RangerResponse response)
        {
            // A reply matches when its text starts with this request's text. For example, request
            // "Application,Positioning=on" matches reply "Application,Positioning=on\r". TimedOut
            // and NoControl are accepted regardless, and any other reply throws ArgumentException.
            if (response.Data.StartsWith(Data))
            {
                this.Response = response;
            }
            else if (response is TimedOut)
            {
                this.Response = response;
            }
            else if (response is NoControl)
            {
                this.Response = response;
            }
            else
            {
                throw new ArgumentException();
            }
        }

        public bool Send(StreamDataTransport dataTransport)
        {
            if (dataTransport != null)
            {
                // Send calls GetRequestString directly, so its exceptions propagate here. CRLF
                // terminates the line.
                byte[] bytes = Encoding.ASCII.GetBytes(GetRequestString() + "\r\n");
                dataTransport.Write(bytes, 0, bytes.Length);

                this.MessageTime = Common.Time.TimeController.SystemNow;
                this.RequestState = RequestState.Sent;

                return true;
            }

            this.RequestState = RequestState.TxError;
            return false;
        }
    }
}
