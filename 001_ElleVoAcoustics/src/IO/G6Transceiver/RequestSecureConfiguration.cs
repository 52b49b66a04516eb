/*
 * Builds the SC command, which sends configuration values to a beacon identified by its address
 * and UID, and stores the SecureConfigurationResponse it gets back. Each nullable setting is
 * appended only when it is set, so unset values are left out of the command. A beacon, if present,
 * adds its address and wake-up tone but no telemetry scheme. Boolean settings go through the bool
 * overload of SCLAppendParameter.
 */
using ElleVo.Acoustics.Models;
using System;
using System.Text;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    public class RequestSecureConfiguration : G6TransceiverRequest
    {
        /// <summary>
        /// Without a beacon the command starts with no address or wake-up tone.
        /// </summary>
        public RequestSecureConfiguration()
        {
            Beacon = null;
        }

        public RequestSecureConfiguration(Compatt6 beacon, string uid)
        {
            Beacon = beacon;
            UID = uid;
        }

        public Compatt6 Beacon { get; private set; }
        public string UID { get; set; }
        public string NewAddress { get; set; }
        public WakeUpTone? WakeUpTone { get; set; }
        public string HPR { get; set; }
        public int? BatteryNumber { get; set; }
        public bool? BatteryDisconnected { get; set; }
        public bool? BatteryCharging { get; set; }
        public bool? BatteryOverride { get; set; }
        public bool? CassiusMode { get; set; }
        public bool? IsLocked { get; set; }
        public bool? StoreToEEProm { get; set; }

        public override string Description
        {
            get { return "Request Secure Configuration"; }
        }

        public override string CommandId
        {
            get
            {
                return "SC";
            }
        }

        public override string GetRequestString()
        {
            StringBuilder stringBuilder = new StringBuilder("SC:");

            if (Beacon != null)
            {
                stringBuilder.SCLAppendAddress(Beacon);

                stringBuilder.SCLAppend(Beacon.WakeUpTone);
            }

            if (UID != null)
            {
                stringBuilder.SCLAppendParameter("U", UID);
            }

            if (WakeUpTone != null)
            {
                // Sends the enum's underlying number.
                stringBuilder.SCLAppendParameter("WKT", ((int)WakeUpTone).ToString());
            }

            if (HPR != null)
            {
                // TrimStart removes every leading B, e.g. "BB12" is sent as "12".
                stringBuilder.SCLAppendParameter("HPR", HPR.TrimStart('B'));
            }

            if (BatteryNumber != null)
            {
                stringBuilder.SCLAppendParameter("BT", BatteryNumber.Value.ToString());
            }

            if (BatteryDisconnected != null)
            {
                stringBuilder.SCLAppendParameter("DIS", BatteryDisconnected.Value);
            }

            if (BatteryCharging != null)
            {
                stringBuilder.SCLAppendParameter("CHG", BatteryCharging.Value);
            }

            if (BatteryOverride != null)
            {
                stringBuilder.SCLAppendParameter("OV", BatteryOverride.Value);
            }

            if (CassiusMode != null)
            {
                stringBuilder.SCLAppendParameter("CAS", CassiusMode.Value);
            }

            if (IsLocked != null)
            {
                stringBuilder.SCLAppendParameter("LKD", IsLocked.Value);
            }

            // Only whether StoreToEEProm is set matters here: any value, true or false, appends
            // STR with the same fixed text.
            if (StoreToEEProm != null)
            {
                stringBuilder.SCLAppendParameter("STR", ";CS;MS");
            }

            return stringBuilder.ToString();
        }

        public SecureConfigurationResponse SecureConfigurationResponse { get; private set; }

        public override bool SetResponse(G6TransceiverResponse response)
        {
            // Assigned before the type check, so a reply of the wrong type leaves the property
            // null and then throws ArgumentException.
            SecureConfigurationResponse = response as SecureConfigurationResponse;

            if (SecureConfigurationResponse == null)
            {
                throw new ArgumentException();
            }

            return true;
        }

        public override bool RequiresRetry()
        {
            // True until a reply has been stored, or when its status is not Good.
            return SecureConfigurationResponse == null || SecureConfigurationResponse.ResponseStatus != ResponseStatus.Good;
        }
    }
}
