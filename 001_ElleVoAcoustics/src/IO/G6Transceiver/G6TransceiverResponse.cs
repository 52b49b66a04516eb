using System;
using ElleVo.Acoustics.Models;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    /// <summary>
    /// A reply from a 6G transceiver: the raw data, its status and the message diagnostics that
    /// ParameterList.Decode read from it.
    /// </summary>
    public abstract class G6TransceiverResponse
    {
        protected G6TransceiverResponse()
        {
        }

        protected G6TransceiverResponse(ParameterList parameterList, TimeSpan systemTime)
        {
            Data = parameterList.Data;
            ResponseStatus = parameterList.Status;
            Diagnostics = parameterList.MessageDiagnosticData;
        }

        public string Data { get; private set; }

        public ResponseStatus ResponseStatus { get; protected set; }

        public Diagnostics6G Diagnostics { get; private set; }
    }
}
