/*
 * Turns a raw transceiver reply into the typed response for its command. The reply is decoded into
 * a ParameterList using the UTC form of the system time, and the command id is cut from the first
 * field. A switch then maps each known id to the response class whose constructor parses the rest.
 * Requests receive that object through SetResponse.
 */
using System;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Time;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    /// <summary>
    /// Creates the response for a reply string from the command id before its first ':' (the
    /// CommandId of the request that asked for it).
    /// </summary>
    public static class G6TransceiverResponseFactory
    {
        /// <returns>The response, or null for an unknown command.</returns>
        public static G6TransceiverResponse Create(string response, TimeSpan systemTime)
        {
            var parameterList = ParameterList.Decode(response, TimeController.UtcFromSystem(systemTime));

            // A reply that decodes to no fields yields null, the same as an unknown command, so a
            // caller can't tell the two cases apart.
            if (parameterList.Count == 0)
                return null;

            var first = parameterList[0].Field;
            var colon = first.IndexOf(':');
            // The id is everything before the first colon, so "CS:0100" gives "CS"; a field
            // without a colon, such as "DIAG", is taken whole.
            var commandId = colon < 0 ? first : first.Substring(0, colon);

            // Matching is exact and case-sensitive, so "cs" falls through to the default and
            // returns null.
            switch (commandId)
            {
                case "MR": return new MeasureRangeResponse(parameterList, systemTime);
                case "MI": return new MeasureIndividualResponse(parameterList, systemTime);
                case "SI": return new SimultaneousInterrogationResponse(parameterList, systemTime);
                case "MS": return new ModemStatusResponse(parameterList, systemTime);
                case "FS": return new FixedStatusResponse(parameterList, systemTime);
                case "VS": return new VolatileStatusResponse(parameterList, systemTime);
                case "CS": return new ConfigurationStatusResponse(parameterList, systemTime);
                case "SC": return new SecureConfigurationResponse(parameterList, systemTime);
                case "SENS": return new SensorDataResponse(parameterList, systemTime);
                case "ARND": return new RandomNumberResponse(parameterList, systemTime);
                case "RLY": return new RequestRelayResponse(parameterList, systemTime);
                case "FV": return new VersionResponse(parameterList, systemTime);
                case "TIME": return new TimeResponse(parameterList, systemTime);
                case "UNLK": return new PortResponse(parameterList, systemTime);
                case "US": return new UnitStatusResponse(parameterList, systemTime);
                case "DIAG": return new DiagnosticsResponse(parameterList, systemTime);
                case "AL": return new AcousticLinkResponse(parameterList, systemTime);
                default: return null;
            }
        }
    }
}
