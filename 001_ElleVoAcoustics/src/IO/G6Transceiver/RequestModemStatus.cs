/*
 * Builds the MS command, which can carry any subset of modem settings, and stores the
 * ModemStatusResponse it gets back. Each nullable setting is appended only when it has a value, so
 * with all of them null the command holds just the prefix and, if a beacon is set, the beacon's
 * address, wake-up tone and telemetry scheme. Time settings are sent as whole milliseconds, enums
 * as their integer values and flags as 1 or 0. Only a buffer size is sent, although the reply
 * parser also reads a percentage.
 */
using ElleVo.Acoustics.Models;
using System;
using System.Text;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    public class RequestModemStatus : G6TransceiverRequest
    {
        /// <summary>
        /// Without a beacon, GetRequestString adds no address, wake-up tone or telemetry scheme.
        /// </summary>
        public RequestModemStatus()
        {
            Beacon = null;
        }

        public RequestModemStatus(Compatt6 beacon)
        {
            Beacon = beacon;
        }

        public Compatt6 Beacon { get; private set; }

        public TimeSpan? DataDelay { get; set; }
        public TimeSpan? ModemDelay { get; set; }
        public TimeSpan? UplinkDelay { get; set; }
        public TelmetryScheme? TelemetryScheme { get; set; }
        public Port? Port { get; set; }
        public int? MasterRetries { get; set; }
        public int? SubframesMisses { get; set; }
        public int? Threshold { get; set; }
        public TimeSpan? InterCharacterTime { get; set; }
        public bool? ForwardQueue { get; set; }
        public bool? MultiUser { get; set; }
        public bool? MasterMode { get; set; }
        public int? BufferSize { get; set; }

        public override string CommandId
        {
            get
            {
                return "MS";
            }
        }

        public override string Description
        {
            get { return "Request modem status"; }
        }

        public override string GetRequestString()
        {
            StringBuilder stringBuilder = new StringBuilder("MS:");

            if (Beacon != null)
            {
                stringBuilder.SCLAppendAddress(Beacon);

                stringBuilder.SCLAppend(Beacon.WakeUpTone);

                stringBuilder.SCLAppend(Beacon.TelmetryScheme);
            }

            if (DataDelay != null)
            {
                // The int cast truncates, e.g. 2.9 ms is sent as "2"; the same applies to MD, UD
                // and ICT below.
                stringBuilder.SCLAppendParameter("DD", ((int)DataDelay.Value.TotalMilliseconds).ToString());
            }

            if (ModemDelay != null)
            {
                stringBuilder.SCLAppendParameter("MD", ((int)ModemDelay.Value.TotalMilliseconds).ToString());
            }

            if (UplinkDelay != null)
            {
                stringBuilder.SCLAppendParameter("UD", ((int)UplinkDelay.Value.TotalMilliseconds).ToString());
            }

            if (TelemetryScheme != null)
            {
                // Sends the enum's underlying number; the null check above guards the cast of the
                // nullable.
                stringBuilder.SCLAppendParameter("TS", ((int)TelemetryScheme).ToString());
            }

            if (Port != null)
            {
                stringBuilder.SCLAppendParameter("P", ((int)Port).ToString());
            }

            if (MasterRetries != null)
            {
                stringBuilder.SCLAppendParameter("MR", MasterRetries.Value.ToString());
            }

            if (SubframesMisses != null)
            {
                stringBuilder.SCLAppendParameter("SM", SubframesMisses.Value.ToString());
            }

            if (Threshold != null)
            {
                stringBuilder.SCLAppendParameter("THR", Threshold.Value.ToString());
            }

            if (InterCharacterTime != null)
            {
                stringBuilder.SCLAppendParameter("ICT", ((int)InterCharacterTime.Value.TotalMilliseconds).ToString());
            }

            if (ForwardQueue != null)
            {
                // true is sent as 1 and false as 0, so an explicit false is still transmitted,
                // unlike a null value.
                stringBuilder.SCLAppendParameter("FQ", (ForwardQueue.Value == true ? 1 : 0).ToString());
            }

            if (MultiUser != null)
            {
                stringBuilder.SCLAppendParameter("MU", (MultiUser.Value == true ? 1 : 0).ToString());
            }

            if (MasterMode != null)
            {
                stringBuilder.SCLAppendParameter("MST", (MasterMode.Value == true ? 1 : 0).ToString());
            }

            if (BufferSize != null)
            {
                stringBuilder.SCLAppendParameter("B", BufferSize.Value.ToString());
            }

            return stringBuilder.ToString();
        }

        public ModemStatusResponse ModemStatusResponse { get; private set; }

        public override bool SetResponse(G6TransceiverResponse response)
        {
            // Assigned before the type check, so a reply of the wrong type clears any earlier
            // response before the exception is thrown. Unlike the MI and MR requests, this one
            // does not call NotifyReceived.
            ModemStatusResponse = response as ModemStatusResponse;

            if (ModemStatusResponse == null)
            {
                throw new ArgumentException();
            }

            return true;
        }

        public override bool RequiresRetry()
        {
            // True until a reply has been stored, or when its status is not Good.
            return ModemStatusResponse == null || ModemStatusResponse.ResponseStatus != ResponseStatus.Good;
        }
    }
}
