/*
 * Reads and writes one INS port's serial input settings through the INPORT configuration sentence.
 * The constructor turns the port, baud and protocol fields of a split reply into enum values by
 * their integer codes. SetAsync sends the set string, then the query, and returns the reply only
 * when it reports all three requested settings. GetAsync sends the query alone.
 */
using System;
using System.Threading.Tasks;
using ElleVo.IO.IxBlueIns.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    /// <summary>
    /// Serial input settings of one port: "$PIXSE,CONFIG,INPORT,port,baud,protocol" with the port
    /// number and the codes of BaudRate and Protocol.
    /// </summary>
    public class InputPortConfigurationSentence : ConfigSentence, IEquatable<InputPortConfigurationSentence>
    {
        public enum MessageFields { Header, SubType, ConfigType, Port, BaudRate, Protocol, MaxLength };

        public const string Header = "INPORT";

        public InputPortConfigurationSentence(TimeSpan systemTime, string[] split)
            : base(systemTime)
        {
            // Six fields are needed, header through protocol (MaxLength is 6); a shorter split
            // throws before any field is read.
            if (split.Length < (int)MessageFields.MaxLength)
            {
                throw new ArgumentOutOfRangeException();
            }

            // int.Parse throws on a non-integer field, and the enum casts accept any integer, so
            // an unknown code becomes an undefined enum value rather than an error.
            Port = (Port)int.Parse(split[(int)MessageFields.Port]);
            BaudRate = (BaudRate)int.Parse(split[(int)MessageFields.BaudRate]);
            Protocol = (Protocol)int.Parse(split[(int)MessageFields.Protocol]);
        }

        public Port Port { get; set; }

        public BaudRate BaudRate { get; set; }

        public Protocol Protocol { get; set; }

        public static bool ThisIsMe(string header)
        {
            return ThisIsMe(Header, header);
        }

        public static string QueryMessage(Port port)
        {
            // For a port whose code is 2 this gives "$PIXSE,CONFIG,INPORT,2*", followed by the
            // checksum and CRLF.
            var request = $"$PIXSE,CONFIG,{Header},{(int)port}*";
            return request + NmeaSentence.GetChecksum(request) + "\r\n";
        }

        public static string GetMessage(Port port, BaudRate baud, Protocol protocol)
        {
            var request = $"$PIXSE,CONFIG,{Header},{(int)port},{(int)baud},{(int)protocol}*";
            return request + NmeaSentence.GetChecksum(request) + "\r\n";
        }

        /// <summary>
        /// Succeeds only when the queried reply reports the requested settings.
        /// </summary>
        public static async Task<InputPortConfigurationSentence> SetAsync(IIxBlueRequester requester, Port port, BaudRate baud, Protocol protocol, double timeout)
        {
            // A reply of another sentence type throws InvalidCastException, while a null reply
            // passes the cast and fails the check below.
            var output = (InputPortConfigurationSentence)
                await requester.SendConfigMessageAndGetReplyAsync(GetMessage(port, baud, protocol), QueryMessage(port), Header, timeout);

            if (output == null || output.Port != port || output.BaudRate != baud || output.Protocol != protocol)
                throw new InsCommandFailedException($"Failed to set input port {port}");

            return output;
        }

        public static async Task<InputPortConfigurationSentence> GetAsync(IIxBlueRequester requester, Port port, double timeout)
        {
            return (InputPortConfigurationSentence)await requester.RequestStateAndGetReplyAsync(QueryMessage(port), Header, timeout);
        }

        public bool Equals(InputPortConfigurationSentence other)
        {
            if (other == null) return false;
            return other.Port == Port && other.BaudRate == BaudRate && other.Protocol == Protocol;
        }
    }
}
