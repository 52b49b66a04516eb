using System;
using System.Text;
using ElleVo.Acoustics.Models;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    /// <summary>
    /// Configuration status request command (SCL CS). With no setting given it reads the beacon's
    /// configuration; each setting that has a value is sent to be changed.
    /// </summary>
    public class RequestConfigurationStatus : G6TransceiverRequest
    {
        public RequestConfigurationStatus(Compatt6 beacon)
        {
            Beacon = beacon;
        }

        public Compatt6 Beacon { get; private set; }

        public CIS? CIS { get; set; }
        public int? NavigationPowerLevel { get; set; }
        public int? TelemetryStartPowerLevel { get; set; }
        public int? TelemetryDataPowerLevel { get; set; }
        public int? LinearGain { get; set; }
        public TimeSpan? BlockingDelay { get; set; }
        public TimeSpan? ReceiverWait { get; set; }
        public TimeSpan? TransmitterWait { get; set; }
        public TimeSpan? TurnAroundTime { get; set; }
        public bool? EnableHPRInterrogation { get; set; }
        public ActivityTime? ActivityTime { get; set; }

        public override string Description => "Request configuration status";

        public override string CommandId => "CS";

        public ConfigurationStatusResponse ConfigurationStatusResponse { get; private set; }

        /// <summary>
        /// Builds the "CS:" command; the parameter names are those that the power check reports
        /// (NPL, SPL, TPL, LG, BLK, RXW, TAT), TXW and CI as in SI, the rest as in the reply.
        /// </summary>
        public override string GetRequestString()
        {
            var stringBuilder = new StringBuilder("CS:");

            if (Beacon != null)
            {
                stringBuilder.SCLAppendAddress(Beacon);
                stringBuilder.SCLAppend(Beacon.WakeUpTone);
            }

            if (NavigationPowerLevel.HasValue)
                stringBuilder.SCLAppendParameter("NPL", NavigationPowerLevel.Value.ToString());
            if (TelemetryStartPowerLevel.HasValue)
                stringBuilder.SCLAppendParameter("SPL", TelemetryStartPowerLevel.Value.ToString());
            if (TelemetryDataPowerLevel.HasValue)
                stringBuilder.SCLAppendParameter("TPL", TelemetryDataPowerLevel.Value.ToString());
            if (LinearGain.HasValue)
                stringBuilder.SCLAppendParameter("LG", LinearGain.Value.ToString());
            if (BlockingDelay.HasValue)
                stringBuilder.SCLAppendParameter("BLK", ((int)BlockingDelay.Value.TotalMilliseconds).ToString());
            if (ReceiverWait.HasValue)
                stringBuilder.SCLAppendParameter("RXW", ((int)ReceiverWait.Value.TotalMilliseconds).ToString());
            if (TransmitterWait.HasValue)
                stringBuilder.SCLAppendParameter("TXW", ((int)TransmitterWait.Value.TotalMilliseconds).ToString());
            if (TurnAroundTime.HasValue)
                stringBuilder.SCLAppendParameter("TAT", ((int)TurnAroundTime.Value.TotalMilliseconds).ToString());
            if (CIS.HasValue)
                stringBuilder.SCLAppendParameter("CI", ((int)CIS.Value).ToString());
            if (EnableHPRInterrogation.HasValue)
                stringBuilder.SCLAppendParameter("HPI", EnableHPRInterrogation.Value);
            if (ActivityTime.HasValue)
                stringBuilder.SCLAppendParameter("ACT", ((int)ActivityTime.Value).ToString());

            return stringBuilder.ToString();
        }

        public override bool SetResponse(G6TransceiverResponse response)
        {
            ConfigurationStatusResponse = response as ConfigurationStatusResponse;

            if (ConfigurationStatusResponse == null)
            {
                throw new ArgumentException();
            }

            return true;
        }

        /// <summary>
        /// Retry when no reply arrived yet or the reply was not good.
        /// </summary>
        public override bool RequiresRetry()
        {
            return ConfigurationStatusResponse == null || ConfigurationStatusResponse.ResponseStatus != ResponseStatus.Good;
        }
    }
}
