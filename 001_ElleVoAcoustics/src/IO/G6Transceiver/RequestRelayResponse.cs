/*
 * Parses a relay reply: it takes the first four-digit run in the raw data as the relay address,
 * and if the data holds exactly one pipe it builds the inner reply from the text after it, using
 * the same system time.
 */
using ElleVo.Acoustics.Models;
using ElleVo.Common.Time;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    public class RequestRelayResponse : G6TransceiverResponse
    {
        /// <summary>
        /// Matches the first run of four consecutive digits anywhere in the data, e.g. "R:0105;X"
        /// gives "0105".
        /// </summary>
        private static readonly Regex AddressRegex = new Regex(@"([0-9][0-9][0-9][0-9])");

        public RequestRelayResponse(ParameterList parameterList, TimeSpan systemTime)
            : base(parameterList, systemTime)
        {
            var rawResponse = parameterList.Data;

            var responseParts = rawResponse.Split('|');

            var addressMatch = AddressRegex.Match(rawResponse);
            if(addressMatch.Success)
            {
                RelayAddress = addressMatch.Value;
            }

            // No pipe, or more than one pipe, leaves Response null.
            if (responseParts.Length == 2)
            {
                Response = G6TransceiverResponseFactory.Create(responseParts.Last(), systemTime);
            }
        }

        public string RelayAddress { get; private set; }
        public G6TransceiverResponse Response { get; private set; }
    }
}
