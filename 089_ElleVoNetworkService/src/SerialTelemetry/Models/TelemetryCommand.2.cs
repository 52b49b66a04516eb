/*
 * Parses and encodes "$P4DT,C," command sentences. Create checks the prefix and validates the
 * checksum when one is present. It then keeps the text between the 8-character prefix and the last
 * '*', or the last carriage return when there is no checksum, as the payload and stores the whole
 * sentence as WireFormat. Encode rebuilds only the prefix plus the body's formatted payload, with
 * no checksum or line ending.
 */
namespace ElleVo.NetworkService.SerialTelemetry.Models
{
    public class TelemetryCommand : TelemetryMessage
    {
        public const string Prefix = "$P4DT,C,";
        /// <summary>
        /// Must equal the length of Prefix, because it is the start index of the payload.
        /// </summary>
        private const int PrefixLength = 8;


        public static TelemetryCommand Create(string sentence)
        {
            if (sentence.StartsWith(Prefix))
            {
                if (NavViewCore.Observations.NmeaSentence.HasChecksum(sentence))
                {
                    if (!NavViewCore.Observations.NmeaSentence.IsChecksumValid(sentence))
                        throw new System.ArgumentException("Invalid checksum.");
                    return new TelemetryCommand(sentence.Substring(PrefixLength, sentence.LastIndexOf('*') - PrefixLength)) { WireFormat = sentence };
                }
                else
                {
                    // For example, "$P4DT,C,ABC\r\n" has its last '\r' at index 11, so the
                    // substring runs from 8 for 3 characters and gives "ABC".
                    return new TelemetryCommand(sentence.Substring(PrefixLength, sentence.LastIndexOf('\r') - PrefixLength)) { WireFormat = sentence };
                }
            }

            // A sentence without this exact prefix, such as a response sentence, is rejected with
            // ArgumentException.
            throw new System.ArgumentException("Telegram is not a response.");
        }

        private TelemetryCommand(string payload)
            : base(payload)
        { }

        public TelemetryCommand(IMessageBody messageBody)
            : base(messageBody)
        { }

        public override string Encode()
        {
            return $"{Prefix}{MessageBody.FormatPayload()}";
        }
    }
}
