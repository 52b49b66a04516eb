/*
 * Parses the PHINF status word, an eight-digit hexadecimal bit field. Its four low bits, when set,
 * mark heading, roll, pitch and heave as invalid. Each bit becomes a status observation.
 */
using ElleVo.NavViewCore.Observations;
using System;
using System.Globalization;

namespace ElleVo.IO.IxseaOctans.DataSentences {
    public class PhinfDataSentence : NmeaSentence {
        public enum MessageFields {
               Header = 0,
               Status,
               MaxLength                         //  maximum length of the NMEA text data
        }

        public PhinfDataSentence(TimeSpan systemTime) : base(systemTime) {
        }

        public PhinfDataSentence(TimeSpan systemTime, string[] split) : base(systemTime) {

            // The header and status fields are required.
            if (split.Length < (int)MessageFields.MaxLength)
                throw new ArgumentOutOfRangeException();

            try {
                // A status of any other length, or one with a non-hex digit, leaves Status at 0,
                // which reads as all four valid. For example, 00000005 parses to 5, so heading and
                // pitch are invalid while roll and heave are valid.
                if(split[(int)MessageFields.Status].Length==8)
                     Status = uint.Parse(split[(int)MessageFields.Status], NumberStyles.AllowHexSpecifier);
            }
            catch {
            }
        }

        public uint Status { get; protected set; }

        public bool IsHeadingValid => (Status & 1) != 1;
        public bool IsRollValid => (Status & 2) != 2;
        public bool IsPitchValid => (Status & 4) != 4;
        public bool IsHeaveValid => (Status & 8) != 8;

        /// <summary>
        /// Status observations are always built, even when the status could not be parsed.
        /// </summary>
        public BooleanObservation GetHeadingStatusObservation() {
            return new BooleanObservation(ActualSystemTime,IsHeadingValid) ;
        }
        public BooleanObservation GetRollStatusObservation() {
            return new BooleanObservation(ActualSystemTime,IsRollValid) ;
        }

        

        public BooleanObservation GetPitchStatusObservation() {
            return new BooleanObservation(ActualSystemTime,IsPitchValid) ;
        }

        public BooleanObservation GetHeaveStatusObservation() {
            return new BooleanObservation(ActualSystemTime,IsHeaveValid) ;
        }

        public static bool ThisIsMe(string header) {
            return header.Equals("$PHINF"); 
        }
    }
}
