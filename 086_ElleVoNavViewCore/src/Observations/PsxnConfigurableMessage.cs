/*
 * Decodes nine-field PSXN sentences whose id field is "10" or "11", reading roll, pitch, heave and
 * heading in radians into PsxnData. Both ids decode the same way. Quality flags are not touched,
 * so they keep whatever earlier messages set.
 */
using System;
using System.Globalization;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations
{
    public class PsxnConfigurableMessage : PsxnMessage
    {
        public const string MessageTypeValidData = "10";
        public const string MessageTypeInvalidData = "11";
        /// <summary>
        /// Values are field indices. Token, StatusDWord and NotUsed (8) are never read, but they
        /// count toward the exact length of 9.
        /// </summary>
        private enum MessageFields
        {
            Header,
            UniqueId,
            Token,
            StatusDWord,
            Roll,
            Pitch,
            Heave,
            Heading,
            NotUsed,
            NumberOfFields
        };

        public PsxnConfigurableMessage()
        {
        }

        public PsxnConfigurableMessage(string[] split, PsxnData psxnData)
            : this()
        {
            Decode(split, psxnData);
        }

        /// <summary>
        /// Only the length, header suffix and id are checked; the token and status fields may hold
        /// anything.
        /// </summary>
        public static bool IsPsxnConfigurable(string[] split)
        {
            return (split.Length == (int) MessageFields.NumberOfFields)
                && split[(int) MessageFields.Header].EndsWith(MessageHeader)
                && (split[(int) MessageFields.UniqueId].Equals(MessageTypeValidData)
                    || split[(int) MessageFields.UniqueId].Equals(MessageTypeInvalidData));
        }

        public override void Decode(string[] split, PsxnData psxnData)
        {
            if (split.Length < (int) MessageFields.NumberOfFields)
                throw new ArgumentOutOfRangeException();

            if (!IsPsxnConfigurable(split))
            {
                throw new ArgumentException();
            }


            // Each angle is parsed as radians with the invariant culture. Only the heading is
            // passed through NormalizePositive, so roll and pitch keep their sign.
            psxnData.Roll = Angle.FromRadians(
                double.Parse(split[(int) MessageFields.Roll], CultureInfo.InvariantCulture));
            psxnData.Pitch = Angle.FromRadians(
                double.Parse(split[(int) MessageFields.Pitch], CultureInfo.InvariantCulture));
            // Heave is handed to Length.Parse as it stands, with no unit chosen here.
            psxnData.Heave = Length.Parse(split[(int) MessageFields.Heave], CultureInfo.InvariantCulture);
            psxnData.Heading = Angle.FromRadians(
                double.Parse(split[(int) MessageFields.Heading], CultureInfo.InvariantCulture)).NormalizePositive();

            this.IsDecoded = true;
        }
    }
}
