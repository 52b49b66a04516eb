/*
 * Builds a DIAG command that carries the diagnostic flags, and keeps the reply. The command has no
 * beacon field, so it goes to the transceiver itself. The reply type adds nothing to the base
 * response's data, status and diagnostics.
 */
using System;
using System.Text;
using ElleVo.Acoustics.Models;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    /// <summary>
    /// Sets which diagnostics the transceiver appends to its replies (SCL DIAG), the flags sent as
    /// their numeric value.
    /// </summary>
    public class RequestDiagnostics : G6TransceiverRequest
    {
        public Diag6GFlags Diag6GFlags { get; set; }

        public override string Description => "Request diagnostics";

        public override string CommandId => "DIAG";

        public DiagnosticsResponse DiagnosticsResponse { get; private set; }

        public override string GetRequestString()
        {
            var stringBuilder = new StringBuilder("DIAG:");

            // DIAG is the name of both the command and its only parameter, and the flags go out as
            // a single integer.
            stringBuilder.SCLAppendParameter("DIAG", ((int)Diag6GFlags).ToString());

            return stringBuilder.ToString();
        }

        public override bool SetResponse(G6TransceiverResponse response)
        {
            DiagnosticsResponse = response as DiagnosticsResponse;

            if (DiagnosticsResponse == null)
            {
                // A reply of another type throws, so any DIAG reply completes the request, and
                // only its status decides whether to resend.
                throw new ArgumentException();
            }

            return true;
        }

        public override bool RequiresRetry()
        {
            return DiagnosticsResponse == null || DiagnosticsResponse.ResponseStatus != ResponseStatus.Good;
        }
    }

    public class DiagnosticsResponse : G6TransceiverResponse
    {
        public DiagnosticsResponse(ParameterList parameterList, TimeSpan systemTime) : base(parameterList, systemTime)
        {
        }
    }
}
