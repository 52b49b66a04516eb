/*
 * Parses a PHTRO sentence of pitch and roll in degrees, each with a direction letter, into signed
 * angles. They are exposed as a pitch-roll observation that carries the sigmas supplied by the
 * owning cycle.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using System;
using System.Globalization;
using System.Collections.Generic;

namespace ElleVo.IO.IxseaOctans.DataSentences {
    public class PhtroDataSentence : NmeaSentence, IHaveSigmaPitchRoll
        {
         public enum MessageFields
            {
               Header = 0,
               Pitch,
               PitchDirection,
               Roll,
               RollDirection,
               MaxLength                        //  maximum length of the NMEA text data
            }

        /// <summary>
        /// Gives zero angles. The parsing constructor instead leaves an angle it cannot parse
        /// unassigned.
        /// </summary>
        public PhtroDataSentence(TimeSpan systemTime) : base(systemTime) {
            Pitch = Angle.FromDegrees(0);
            Roll = Angle.FromDegrees(0);
        }

        public PhtroDataSentence(TimeSpan systemTime,string[] split) : base(systemTime) {
            double pieceParse = 0;
            // The header plus four fields are required. With fewer, it throws before any parsing.
            if (split.Length < (int)MessageFields.MaxLength)
                throw new ArgumentOutOfRangeException();

            try { 
                // The value and the direction must both be non-empty. Pitch is positive only for
                // direction M. Any other letter, lower case included, makes it negative. For
                // example, 1.5 with P gives -1.5 degrees.
                if (split[(int)MessageFields.Pitch].Length > 0 && split[(int)MessageFields.PitchDirection].Length>0) {
                    if (Double.TryParse(split[(int)MessageFields.Pitch], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out pieceParse) == true) {
                        Pitch = new Angle(pieceParse, AngleUnit.Degree);
                        Pitch = Pitch.Multiply((split[(int)MessageFields.PitchDirection] == "M") ? 1d : -1d);
                    }
                }
                if (split[(int)MessageFields.Roll].Length > 0 && split[(int)MessageFields.RollDirection].Length > 0) {
                    if (Double.TryParse(split[(int)MessageFields.Roll], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out pieceParse) == true) {
                        Roll = new Angle(pieceParse, AngleUnit.Degree);
                        // Roll is positive only for direction T, and negative for any other
                        // letter.
                        Roll = Roll.Multiply((split[(int)MessageFields.RollDirection] == "T") ? 1d : -1d);
                    }
                }
            }
            catch {
            }
        }

        public Angle Pitch { get; protected set; }
        public Angle Roll { get; protected set; }

        /// <summary>
        /// OctansDataSentence copies these in when it decodes the sentence.
        /// </summary>
        public Angle SigmaPitch { get; set; }
        public Angle SigmaRoll { get; set; }


        public bool IsValid { get; set; }

        public static bool ThisIsMe(string header) {
            return header.Equals("$PHTRO"); 
        }

        // just conform to international standard ENU, not ISO/DIS ENU (Ixsea)
        public PitchRollObservation GetPitchRollObservation() {
            // Both angles must be valid, or the result is null.
            return (Pitch.IsValid&&Roll.IsValid) ? 
                new PitchRollObservation(ActualSystemTime,Pitch,Roll,SigmaPitch,SigmaRoll) : null;
        }

        /// <summary>
        /// Wraps the same observation as GetPitchRollObservation in a one-element list, or returns
        /// null under the same condition.
        /// </summary>
        public override List<Observation> ToObservations() {
            return (Pitch.IsValid&&Roll.IsValid) ? new List<Observation>() { new PitchRollObservation(ActualSystemTime, Pitch, Roll, SigmaPitch, SigmaRoll) } : null;
        }
    }
}
