using ElleVo.Common.Time;
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Acoustics.Models;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    /// <summary>
    /// Transceiver unlock request that will the transceiver firmware to reset.
    /// This requirement is transceiver specific for some reason.
    /// </summary>
    public class RequestTransceiverReset : G6TransceiverRequest
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public RequestTransceiverReset()
        {

        }

        #region Overrides of G6TransceiverRequest

        /// <summary>
        /// Description attached to request
        /// </summary>
        public override string Description { get { return "Request transceiver reset"; } }

        /// <summary>
        /// Retrieves a string representation of the request
        /// with proper SCL requests. In this instance we
        /// blindly send an 'UNLK' command to have the
        /// transceiver reset
        /// </summary>
        /// <returns>A SCL formatted string</returns>
        public override string GetRequestString()
        {
            // The raw command ends in a carriage return and has no parameters and no addressing,
            // so it always goes to the transceiver.
            return "UNLK\r";
        }

        /// <summary>
        /// Sets the response as an expected <see cref="PortResponse"/> for
        /// this to succeed otherwise <see cref="ArgumentException"/>
        /// is thrown
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public override bool SetResponse(G6TransceiverResponse response)
        {
            // Throws unless the reply is a PortResponse.
            this.PortResponse = response as PortResponse;
            if (this.PortResponse == null)
            {
                throw new ArgumentException();
            }
            return true;
        }

        /// <summary>
        /// SCL request command id
        /// </summary>
        public override string CommandId { get { return "UNLK"; } }
        public PortResponse PortResponse { get; private set; }

        /// <summary>
        /// Requires retry is true if there is no response value otherwise
        /// the response <see cref="PortResponse"/> message status must
        /// be <see cref="ResponseStatus.Good"/>
        /// </summary>
        /// <returns></returns>
        public override bool RequiresRetry()
        {
            // Retries when no reply has arrived or the reply carries a transceiver error.
            return PortResponse == null || PortResponse.ResponseStatus != ResponseStatus.Good;
        }
        #endregion
    }

    /// <summary>
    /// Port Response from SCL UNLK (Port status) command
    /// </summary>
    public class PortResponse : G6TransceiverResponse
    {
        /// <summary>
        /// Every field, including the first one that carries the address, becomes a PortStatus
        /// entry.
        /// </summary>
        public PortResponse(ParameterList parameterList, TimeSpan systemTime) : base(parameterList, systemTime)
        {
            PortStatus = new List<PortStatus>();

            var utc = TimeController.UtcFromSystem(systemTime);
            // The address comes from after the last colon of the first field; an empty list
            // throws.
            Address = parameterList.First().Field.Split(':').Last();

            foreach (var parameter in parameterList)
            {
                PortStatus.Add(new PortStatus(utc, parameter, Address));
            }
        }

        public string Address { get; private set; }

        public List<PortStatus> PortStatus { get; private set; }
    }
}
