/*
 * Parses a volatile-status reply into a VolatileStatus stamped with the UTC receive time, plus the
 * replying address taken from after the last colon of the first field. Fields are matched by
 * prefix, BT entries accumulate, and fields with other prefixes are skipped.
 */
using System;
using System.Linq;
using ElleVo.Common.Time;
using ElleVo.Acoustics.Models;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    public class VolatileStatusResponse : G6TransceiverResponse
    {
        public VolatileStatusResponse()
        {
        }

        public VolatileStatusResponse(ParameterList parameterList, TimeSpan systemTime) : base(parameterList, systemTime)
        {
            Address = parameterList.First().Field.Split(':').Last();

            VolatileStatus = new VolatileStatus(TimeController.UtcFromSystem(systemTime));

            foreach (var parameter in parameterList)
            {
                if (parameter.Field.StartsWith("WKT"))
                {
                    // The number is cast to WakeUpTone without a range check, so any integer is
                    // accepted.
                    VolatileStatus.WakeUpTone = (WakeUpTone)int.Parse(parameter.Field.Substring(3));
                }
                else if (parameter.Field.StartsWith("HPR"))
                {
                    // Stored raw, without the B prefix that the secure-configuration parser adds.
                    VolatileStatus.HprChannel = parameter.Field.Substring(3);
                }
                else if (parameter.Field.StartsWith("EXT"))
                {
                    // EXT, TILT, OV and CAS set their flags by presence alone. Any trailing text
                    // is ignored, and an absent field leaves the flag as VolatileStatus created
                    // it.
                    VolatileStatus.ExternalPower = true;
                }
                else if (parameter.Field.StartsWith("TILT"))
                {
                    VolatileStatus.Tilt = true;
                }
                else if (parameter.Field.StartsWith("OV"))
                {
                    VolatileStatus.Override = true;
                }
                else if (parameter.Field.StartsWith("CAS"))
                {
                    VolatileStatus.Casius = true;
                }
                else if (parameter.Field.StartsWith("BT"))
                {
                    VolatileStatus.BatteryDetails.Add(new BatteryDetails(parameter.Field));
                }

            }
        }

        public string Address { get; private set; }

        public VolatileStatus VolatileStatus { get; private set; }
    }
}
