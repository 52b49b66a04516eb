/*
 * Decodes a PSXN sentence of type "23", already split into fields, into roll, pitch, heading and
 * heave on a PsxnData that the caller passes in. The shape is checked before any field is parsed.
 */
using System;
using System.Globalization;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations
{
    public class Psxn23Message : PsxnMessage
    {
        public const string MessageType = "23";

        public Psxn23Message()
        {
        }

        public Psxn23Message(string[] split, PsxnData psxnData)
            : this()
        {
            Decode(split, psxnData);
        }

        public static bool IsPsxn23(string[] split)
        {
            // Requires exactly six fields, a first field ending with the header, and a second
            // field equal to "23".
            return (((split.Length == 6) && split[0].EndsWith(MessageHeader)) && split[1].Equals(MessageType));
        }

        public override void Decode(string[] split, PsxnData psxnData)
        {
            if (split.Length < 6)
                throw new ArgumentOutOfRangeException();

            if (!IsPsxn23(split))
            {
                throw new ArgumentException();
            }

            // The angles are parsed with the invariant culture, so '.' is always the decimal
            // separator, and are read in Angle.DefaultAngleUnit. The fields are assigned in order,
            // so a failed parse leaves the earlier values already stored.
            psxnData.Roll = new Angle(split[(int) Message23Fields.Roll], CultureInfo.InvariantCulture, Angle.DefaultAngleUnit);
            psxnData.Pitch = new Angle(split[(int) Message23Fields.Pitch], CultureInfo.InvariantCulture, Angle.DefaultAngleUnit);
            psxnData.Heading = new Angle(split[(int) Message23Fields.Heading], CultureInfo.InvariantCulture, Angle.DefaultAngleUnit);
            psxnData.Heave = Length.Parse(split[(int) Message23Fields.Heave], CultureInfo.InvariantCulture);

            this.IsDecoded = true;
        }

        /// <summary>
        /// Field indices are Roll 2, Pitch 3, Heading 4 and Heave 5. Reordering these members
        /// changes which text each value is read from.
        /// </summary>
        private enum Message23Fields
        {
            Header,
            MessageType,
            Roll,
            Pitch,
            Heading,
            Heave,
            NumberOfFields
        };
    }
}
