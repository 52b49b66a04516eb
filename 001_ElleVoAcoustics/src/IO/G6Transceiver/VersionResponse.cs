using System;
using System.Linq;
using ElleVo.Common.Time;
using ElleVo.Acoustics.Models;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    /// <summary>
    /// FV response message
    /// from the transceiver
    /// </summary>
    public class VersionResponse : G6TransceiverResponse
    {
        /// <summary>
        /// Only the base class parses this reply; no fields are pulled out here.
        /// </summary>
        public VersionResponse(ParameterList parameterList, TimeSpan systemTime) : base(parameterList, systemTime)
        {

        }
    }


}
