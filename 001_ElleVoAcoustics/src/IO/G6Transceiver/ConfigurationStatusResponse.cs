/*
 * Parses a configuration status reply into a beacon address and a ConfigurationStatus6G snapshot
 * stamped with the reply's UTC time. The base constructor keeps the raw data, status and
 * diagnostics. This constructor then takes the address from the first field and reads each later
 * field by its prefix. The text after the prefix becomes a number, a millisecond TimeSpan, an enum
 * or a flag. Only the parsing constructor sets the two properties.
 */
using System;
using System.Globalization;
using System.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using ElleVo.Acoustics.Models;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    /// <summary>
    /// Builds a ConfigurationStatus6G from the reply fields of a CS command, with the parameter
    /// names that RequestConfigurationStatus sends; fields with an unknown prefix are ignored.
    /// Times are in milliseconds, flags 1 or 0.
    /// </summary>
    public class ConfigurationStatusResponse : G6TransceiverResponse
    {
        /// <summary>
        /// Leaves Address and ConfigurationStatus null; only the parsing constructor fills them.
        /// </summary>
        public ConfigurationStatusResponse()
        {
        }

        public ConfigurationStatusResponse(ParameterList parameterList, TimeSpan systemTime) : base(parameterList, systemTime)
        {
            // The address is the text after the last ':' of the first field, so "CS:0100" gives
            // "0100", and a field with no colon is used whole. First throws on an empty list,
            // though the factory returns null before building from one.
            Address = parameterList.First().Field.Split(':').Last();

            ConfigurationStatus = new ConfigurationStatus6G(TimeController.UtcFromSystem(systemTime));

            // The first field carries the command and the address, so settings start at the
            // second. A malformed number makes Parse throw, and the whole reply then fails to
            // construct. A repeated prefix overwrites the earlier value.
            foreach (var parameter in parameterList.Skip(1))
            {
                // A flag counts as true only when exactly "1" follows its prefix, so "HPI0", "HPI"
                // and "HPI2" all read false. Times parse with the invariant culture, so "BLK250.5"
                // gives 250.5 ms whatever the machine's locale.
                var field = parameter.Field;

                // Longer prefixes come before the shorter ones they start with (TPL/TXW/TAT before T).
                if (field.StartsWith("NPL"))
                    ConfigurationStatus.NavigationPowerLevel = int.Parse(field.Substring(3));
                else if (field.StartsWith("SPL"))
                    ConfigurationStatus.TelemetryStartPowerLevel = int.Parse(field.Substring(3));
                else if (field.StartsWith("TPL"))
                    ConfigurationStatus.TelemetryDataPowerLevel = int.Parse(field.Substring(3));
                else if (field.StartsWith("LG"))
                    ConfigurationStatus.LinearGain = int.Parse(field.Substring(2));
                else if (field.StartsWith("THR"))
                    ConfigurationStatus.DetectionThreshold = int.Parse(field.Substring(3));
                else if (field.StartsWith("BLK"))
                    ConfigurationStatus.BlockingDelay = double.Parse(field.Substring(3), CultureInfo.InvariantCulture).TimeSpanFromMilliseconds();
                else if (field.StartsWith("RXW"))
                    ConfigurationStatus.ReceiverWait = double.Parse(field.Substring(3), CultureInfo.InvariantCulture).TimeSpanFromMilliseconds();
                else if (field.StartsWith("TXW"))
                    ConfigurationStatus.TransmitterWait = double.Parse(field.Substring(3), CultureInfo.InvariantCulture).TimeSpanFromMilliseconds();
                else if (field.StartsWith("TAT"))
                    ConfigurationStatus.TurnAroundTime = double.Parse(field.Substring(3), CultureInfo.InvariantCulture).TimeSpanFromMilliseconds();
                else if (field.StartsWith("CI"))
                    ConfigurationStatus.CISChannel = (CIS)int.Parse(field.Substring(2));
                else if (field.StartsWith("HPI"))
                    ConfigurationStatus.EnableHPR400Ranging = field.Substring(3) == "1";
                else if (field.StartsWith("ECI"))
                    ConfigurationStatus.EnableCommonInterrogateRanging = field.Substring(3) == "1";
                else if (field.StartsWith("MES"))
                    ConfigurationStatus.MultiElementSupport = field.Substring(3) == "1";
                else if (field.StartsWith("RSP"))
                    ConfigurationStatus.ResponderMode = field.Substring(3) == "1";
                else if (field.StartsWith("PPR"))
                    ConfigurationStatus.PulsePositionReplies = field.Substring(3) == "1";
                else if (field.StartsWith("OFF"))
                    ConfigurationStatus.IsOff = field.Substring(3) == "1";
                else if (field.StartsWith("ACT"))
                    ConfigurationStatus.ActivityTime = (ActivityTime)int.Parse(field.Substring(3));
            }
        }

        public string Address { get; private set; }
        public ConfigurationStatus6G ConfigurationStatus { get; private set; }
    }
}
