using System;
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

        /// <summary>
        /// Same shape as type 20, but with "23" as the type field.
        /// </summary>
        public static bool IsPsxn23(string[] split)
        {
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

            // Values are read with the unit types' own parsers; heave is not converted as in the
            // configurable message.
            psxnData.Roll = Angle.Parse(split[(int) Message23Fields.Roll]);
            psxnData.Pitch = Angle.Parse(split[(int) Message23Fields.Pitch]);
            psxnData.Heading = Angle.Parse(split[(int) Message23Fields.Heading]);
            psxnData.Heave = Length.Parse(split[(int) Message23Fields.Heave]);

            this.IsDecoded = true;
        }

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
