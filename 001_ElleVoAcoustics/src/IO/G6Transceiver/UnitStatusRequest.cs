using System;
using System.Linq;
using System.Text;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Time;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    /// <summary>
    /// Unit status request command (SCL US)
    /// </summary>
    public class RequestUnitStatus : G6TransceiverRequest
    {
        /// <summary>
        /// Construct a US request with this beacon as destintion
        /// </summary>
        /// <param name="beacon">Beacon to request US</param>
        public RequestUnitStatus(Compatt6 beacon)
        {
            Beacon = beacon;
        }

        /// <summary>
        /// Default US request with transceiver as target
        /// </summary>
        public RequestUnitStatus()
        {
            Beacon = null;
        }

        #region Overrides of G6TransceiverRequest

        public override string Description => "Request unit status";

        public override string CommandId => "US";

        /// <summary>
        /// Target beacon
        /// </summary>
        public Compatt6 Beacon { get; private set; }

        /// <summary>
        /// Get a request string
        /// </summary>
        /// <returns>US request</returns>
        public override string GetRequestString()
        {
            // With no beacon set, the bare "US:" goes to the transceiver.
            var requestString = new StringBuilder("US:");
            if (Beacon != null)
            {
                // Always send source + target
                requestString.SCLAppendAddress(Beacon);
                // Wake-up tone and telemetry scheme follow the address in the same order as the
                // other beacon-targeted requests.
                requestString.SCLAppend(Beacon.WakeUpTone);
                requestString.SCLAppend(Beacon.TelmetryScheme);
            }

            return requestString.ToString();
        }

        public UnitStatusResponse UnitStatusResponse { get; private set; }

        public override bool SetResponse(G6TransceiverResponse response)
        {
            // Throws unless the reply is a UnitStatusResponse.
            UnitStatusResponse = response as UnitStatusResponse;
            if (UnitStatusResponse == null)
            {
                throw new ArgumentException();
            }
            return true;
        }

        public override bool RequiresRetry()
        {
            // Retries when no reply has arrived or the reply carries a transceiver error.
            return UnitStatusResponse == null || UnitStatusResponse.ResponseStatus != ResponseStatus.Good;
        }

        #endregion
    }

    /// <summary>
    /// US response message
    /// from the transceiver
    /// </summary>
    public class UnitStatusResponse : G6TransceiverResponse
    {
        public UnitStatusResponse(ParameterList parameterList, TimeSpan systemTime) : base(parameterList, systemTime)
        {
            // The address comes from after the last colon of the first field; an empty list
            // throws.
            Address = parameterList.First().Field.Split(':').Last();

            UnitStatus = new UnitStatus(TimeController.UtcFromSystem(systemTime));

            foreach (var parameter in parameterList)
            {
                // Serial number and depth rating are kept as raw text after their two-letter
                // prefix; other fields are ignored.
                if (parameter.Field.StartsWith("SN"))
                {
                    UnitStatus.SerialNumber = parameter.Field.Substring(2);
                }
                else if (parameter.Field.StartsWith("DR"))
                {
                    UnitStatus.DepthRating = parameter.Field.Substring(2);
                }
            }

        }

        /// <summary>
        /// Responding beacon
        /// </summary>
        public string Address { get; private set; }

        /// <summary>
        /// Unit status response from unit
        /// </summary>
        public UnitStatus UnitStatus { get; private set; }
    }


}
