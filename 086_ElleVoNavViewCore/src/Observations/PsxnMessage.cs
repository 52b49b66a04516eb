/*
 * Base for the PSXN decoders, holding the header text they match against and the decoded flag. Its
 * own Decode reads nothing and only marks the message as decoded.
 */
namespace ElleVo.NavViewCore.Observations
{
    public class PsxnMessage
    {
        public const string MessageHeader = "PSXN";

        public PsxnMessage()
        {
        }

        public PsxnMessage(string[] split, PsxnData psxnData)
            : this()
        {
            Decode(split, psxnData);
        }

        public bool IsDecoded { get; set; }

        public virtual void Decode(string[] split, PsxnData psxnData)
        {
            IsDecoded = true;
        }
    }
}
