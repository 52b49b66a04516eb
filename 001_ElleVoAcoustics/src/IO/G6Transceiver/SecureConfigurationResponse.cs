/*
 * Turns one secure-configuration reply into a SecureConfiguration stamped with the UTC equivalent
 * of the receive time, plus the replying address. Each parameter is matched by prefix and written
 * into that object, and fields with unknown prefixes are skipped. A repeated prefix overwrites the
 * earlier value, except BT, which adds one battery entry per field.
 */
using System;
using System.Linq;
using ElleVo.Common.Time;
using ElleVo.Acoustics.Models;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    public class SecureConfigurationResponse : G6TransceiverResponse
    {
        /// <summary>
        /// Leaves Address and SecureConfiguration null.
        /// </summary>
        public SecureConfigurationResponse()
        {
        }

        public SecureConfigurationResponse(ParameterList parameterList, TimeSpan systemTime) : base(parameterList, systemTime)
        {
            // Takes the text after the last colon of the first field, and First() throws on an
            // empty list.
            Address = parameterList.First().Field.Split(':').Last();

            SecureConfiguration = new SecureConfiguration(TimeController.UtcFromSystem(systemTime));

            foreach (var parameter in parameterList)
            {
                // SCCONF (SNF), our $U where $U is SNF
                if (parameter.Field.StartsWith("U"))
                {
                    // Assumes SNF
                    SecureConfiguration.UID = parameter.Field.Substring(1);
                }
                else if (parameter.Field.StartsWith("HPR"))
                {
                    // Swaps the HPR prefix for B, so "HPR00" becomes "B00".
                    SecureConfiguration.HPR = "B" + parameter.Field.Substring(3);
                }
                else if (parameter.Field.StartsWith("BT"))
                {
                    SecureConfiguration.BatteryDetails.Add(new BatteryDetails(parameter.Field));
                }
                else if (parameter.Field.StartsWith("OV"))
                {
                    // Only a value of exactly 1 gives true, and non-numeric text throws a
                    // FormatException that aborts the whole constructor.
                    SecureConfiguration.BatteryOverride = int.Parse(parameter.Field.Substring(2)) == 1 ? true : false;
                }
                else if (parameter.Field.StartsWith("CAS"))
                {
                    SecureConfiguration.CassiusMode = int.Parse(parameter.Field.Substring(3)) == 1 ? true : false;
                }
                else if (parameter.Field.StartsWith("LKD"))
                {
                    SecureConfiguration.IsLocked = int.Parse(parameter.Field.Substring(3)) == 1 ? true : false;
                }
            }
        }
        //USER CONFIG (SNF:U<UID>):FW:B<110>:HPR:B<00>:BT:<0><100>:BT:<1><100>:OV:<0>:CAS:<0>:LKD:<0><§>CFG
        public string Address { get; private set; }
        public SecureConfiguration SecureConfiguration { get; private set; }
    }
}
