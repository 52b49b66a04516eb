/*
 * Parses and encodes "$P4DT,R," response sentences, mirroring the command form. Create checks the
 * prefix and validates the checksum when one is present. It keeps the text between the 8-character
 * prefix and the last '*', or the last carriage return, as the payload and records the full
 * sentence as WireFormat. Encode returns the prefix and formatted payload without a checksum.
 */
namespace ElleVo.NetworkService.SerialTelemetry.Models
{
    public class TelemetryResponse : TelemetryMessage
    {
        public const string Prefix = "$P4DT,R,";
        private const int PrefixLength = 8;


        public static TelemetryResponse Create(string sentence)
        {
            if (sentence.StartsWith(Prefix))
            {
                if (NavViewCore.Observations.NmeaSentence.HasChecksum(sentence))
                {
                    if (!NavViewCore.Observations.NmeaSentence.IsChecksumValid(sentence))
                        throw new System.ArgumentException("Invalid checksum.");
                    // For example, "$P4DT,R,OK*" followed by checksum digits has its last '*' at
                    // index 10, so the payload is the 2 characters "OK".
                    return new TelemetryResponse(sentence.Substring(PrefixLength, sentence.LastIndexOf('*') - PrefixLength)) { WireFormat = sentence };
                }
                else
                {
                    return new TelemetryResponse(sentence.Substring(PrefixLength, sentence.LastIndexOf('\r') - PrefixLength)) { WireFormat = sentence };
                }
            }

            // A sentence with a different prefix, including a command sentence, is rejected with
            // ArgumentException.
            throw new System.ArgumentException("Telegram is not a response.");
        }

        private TelemetryResponse(string payload) : base(payload)
        { }

        public TelemetryResponse(IMessageBody messageBody)
            : base(messageBody)
        { }

        public override string Encode()
        {
            return $"{Prefix}{MessageBody.FormatPayload()}";
        }
    }
}
