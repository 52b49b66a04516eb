/*
 * Decodes a PSXN sentence of type "20", already split into fields, and writes its four quality
 * codes into a PsxnData that the caller passes in. IsPsxn20 checks the shape, and Decode validates
 * before parsing.
 */
using System;

namespace ElleVo.NavViewCore.Observations
{
    public class Psxn20Message : PsxnMessage
    {
        public const string MessageType = "20";

        public Psxn20Message()
        {
        }

        public Psxn20Message(string[] split, PsxnData psxnData)
            : this()
        {
            Decode(split, psxnData);
        }

        public static bool IsPsxn20(string[] split)
        {
            // Requires exactly six fields. The first must end with the header, so any prefix
            // before it is accepted. The second must be exactly "20".
            return (((split.Length == 6) && split[0].EndsWith(MessageHeader)) && split[1].Equals(MessageType));
        }

        /// <summary>
        /// Each quality field is parsed as an integer and cast by position to DataQuality; for
        /// example, "1" becomes ReducedPerformance. A parse failure part way through leaves the
        /// earlier fields written and IsDecoded false.
        /// </summary>
        public override void Decode(string[] split, PsxnData psnxData)
        {
            if (split.Length < 6)
                throw new ArgumentOutOfRangeException();

            if (!IsPsxn20(split))
            {
                throw new ArgumentException();
            }

            psnxData.PositionQuality = (PsxnData.DataQuality) int.Parse(split[(int) Message20Fields.PositionQuality]);
            psnxData.HeightQuality = (PsxnData.DataQuality) int.Parse(split[(int) Message20Fields.HeightQuality]);
            psnxData.HeadingQuality = (PsxnData.DataQuality) int.Parse(split[(int) Message20Fields.HeadingQuality]);
            psnxData.RollPitchQuality = (PsxnData.DataQuality) int.Parse(split[(int) Message20Fields.RollPitchQuality]);

            this.IsDecoded = true;
        }

        /// <summary>
        /// Each member's value is a field index: PositionQuality 2 through RollPitchQuality 5.
        /// NumberOfFields equals 6, the required length.
        /// </summary>
        private enum Message20Fields
        {
            Header,
            MessageType,
            PositionQuality,
            HeightQuality,
            HeadingQuality,
            RollPitchQuality,
            NumberOfFields
        };
    }
}
