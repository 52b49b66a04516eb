/*
 * Parses and builds the configuration sentence that gives an input port's Ethernet settings: a
 * mode code, an IP address and an IP port. The constructor reads these from a sentence that is
 * already split into fields. QueryMessage and GetMessage build the checksummed query and set
 * lines. SetAsync and GetAsync send them through the requester and cast its reply back to this
 * type.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using ElleVo.IO.IxBlueIns.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    /// <summary>
    /// Ethernet settings of an input port: "$PHCNF,INIP__,port,mode,address,ipport" with the port
    /// letter and the IpInputMode code.
    /// </summary>
    public class InputIPConfigurationSentence : ConfigSentence, IEquatable<InputIPConfigurationSentence>
    {
        public enum MessageFields { Header, ConfigType, Port, Mode, IPAddress, IpPort, MaxLength };

        public const string Header = "INIP__";

        public InputIPConfigurationSentence(TimeSpan systemTime, string[] split)
            : base(systemTime)
        {
            // MaxLength is 6, so the header, config type, port, mode, address and IP port fields
            // must all be present before any of them is indexed.
            if (split.Length < (int)MessageFields.MaxLength)
            {
                throw new ArgumentOutOfRangeException();
            }

            Port = CharToPort(split[(int)MessageFields.Port][0]);
            Mode = (IpInputMode)int.Parse(split[(int)MessageFields.Mode]);
            // IPAddress.Parse throws FormatException on text that is not an address, as int.Parse
            // does on the mode and port fields.
            IPAddress = IPAddress.Parse(split[(int)MessageFields.IPAddress]);
            IpPort = int.Parse(split[(int)MessageFields.IpPort]);
        }

        public Port Port { get; set; }

        public IpInputMode Mode { get; set; }

        public IPAddress IPAddress { get; set; }

        public int IpPort { get; set; }

        public static bool ThisIsMe(string header)
        {
            return ThisIsMe(Header, header);
        }

        public static string QueryMessage(Port port)
        {
            var request = $"$PHCNF,{Header},{CharToPort(port)}*";
            return request + NmeaSentence.GetChecksum(request) + "\r\n";
        }

        public static string GetMessage(Port port, IpInputMode mode, IPAddress address, int ipPort)
        {
            // The address goes in through its ToString text, which is the form IPAddress.Parse in
            // the constructor reads back.
            var request = $"$PHCNF,{Header},{CharToPort(port)},{(int)mode},{address},{ipPort}*";
            return request + NmeaSentence.GetChecksum(request) + "\r\n";
        }

        public static async Task<InputIPConfigurationSentence> SetAsync(IIxBlueRequester requester, Port port, IpInputMode mode, IPAddress address, int ipPort, double timeout)
        {
            // Unlike InputDeviceSelectionSentence.SetAsync, the reply is returned as is, without
            // being compared against the requested values.
            return (InputIPConfigurationSentence)
                await requester.SendConfigMessageAndGetReplyAsync(GetMessage(port, mode, address, ipPort), QueryMessage(port), Header, timeout);
        }

        public static async Task<InputIPConfigurationSentence> GetAsync(IIxBlueRequester requester, Port port, double timeout)
        {
            return (InputIPConfigurationSentence)await requester.RequestStateAndGetReplyAsync(QueryMessage(port), Header, timeout);
        }

        public bool Equals(InputIPConfigurationSentence other)
        {
            if (other == null) return false;
            // The two-argument Equals is object.Equals. It accepts a null address on either side
            // and compares IPAddress values rather than references.
            return other.Port == Port && other.Mode == Mode && Equals(other.IPAddress, IPAddress) && other.IpPort == IpPort;
        }
    }
}
