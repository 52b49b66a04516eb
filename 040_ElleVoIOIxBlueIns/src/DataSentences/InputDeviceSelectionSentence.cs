/*
 * Parses and builds the configuration sentence that ties an input port to a device code. The
 * constructor reads the port letter and device number from a sentence that is already split into
 * fields. QueryMessage and GetMessage build the checksummed query and set lines. SetAsync sends
 * the set line together with the query, and only returns the reply once it names the same port and
 * device.
 */
using System;
using System.Threading.Tasks;
using ElleVo.IO.IxBlueIns.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    /// <summary>
    /// Whether an input port is read from serial or Ethernet: "$PHCNF,INDEV_,port,device" with the
    /// port letter and the Device code.
    /// </summary>
    public class InputDeviceSelectionSentence : ConfigSentence, IEquatable<InputDeviceSelectionSentence>
    {
        public enum MessageFields { Header, ConfigType, Port, Device, MaxLength };

        public const string Header = "INDEV_";

        public InputDeviceSelectionSentence(TimeSpan systemTime, string[] split)
            : base(systemTime)
        {
            // MaxLength equals the field count (4), so a sentence with fewer fields throws before
            // any field is indexed; extra fields are ignored.
            if (split.Length < (int)MessageFields.MaxLength)
            {
                throw new ArgumentOutOfRangeException();
            }

            // Only the first character of the port field is read, so an empty field throws
            // IndexOutOfRangeException. int.Parse throws FormatException if the device field is
            // not a number.
            Port = CharToPort(split[(int)MessageFields.Port][0]);
            Device = (Device)int.Parse(split[(int)MessageFields.Device]);
        }

        public Port Port { get; set; }

        public Device Device { get; set; }

        public static bool ThisIsMe(string header)
        {
            return ThisIsMe(Header, header);
        }

        public static string QueryMessage(Port port)
        {
            // GetChecksum is given the request including its trailing asterisk, and its result is
            // appended after the asterisk, followed by CR LF.
            var request = $"$PHCNF,{Header},{CharToPort(port)}*";
            return request + NmeaSentence.GetChecksum(request) + "\r\n";
        }

        public static string GetMessage(Port port, Device device)
        {
            var request = $"$PHCNF,{Header},{CharToPort(port)},{(int)device}*";
            return request + NmeaSentence.GetChecksum(request) + "\r\n";
        }

        public static async Task<InputDeviceSelectionSentence> SetAsync(IIxBlueRequester requester, Port port, Device device, double timeout)
        {
            var output = (InputDeviceSelectionSentence)
                await requester.SendConfigMessageAndGetReplyAsync(GetMessage(port, device), QueryMessage(port), Header, timeout);

            // A null reply, or a reply for another port or device, means the setting did not take
            // effect, so the method throws rather than returning it.
            if (output == null || output.Port != port || output.Device != device)
                throw new InsCommandFailedException($"Failed to set input device of port {port}");

            return output;
        }

        public static async Task<InputDeviceSelectionSentence> GetAsync(IIxBlueRequester requester, Port port, double timeout)
        {
            return (InputDeviceSelectionSentence)await requester.RequestStateAndGetReplyAsync(QueryMessage(port), Header, timeout);
        }

        public bool Equals(InputDeviceSelectionSentence other)
        {
            if (other == null) return false;
            return other.Port == Port && other.Device == Device;
        }
    }
}
