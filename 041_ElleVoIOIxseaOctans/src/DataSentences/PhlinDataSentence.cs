/*
 * Parses a PHLIN sentence of surge, sway and heave in metres, and builds heave and surge-sway
 * observations from it.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.Globalization;

namespace ElleVo.IO.IxseaOctans.DataSentences {
    public class PhlinDataSentence : NmeaSentence {
        public enum MessageFields {
            Header= 0,
            Surge,
            Sway,
            Heave,
            MaxLength                           //  maximum length of the NMEA text data
        }

        /// <summary>
        /// Gives zero values. The parsing constructor instead leaves any field it cannot parse
        /// unassigned.
        /// </summary>
        public PhlinDataSentence(TimeSpan systemTime) : base(systemTime) {
            Surge = Length.FromMetres(0);
            Sway = Length.FromMetres(0);
            Heave = Length.FromMetres(0);
        }

        public PhlinDataSentence(TimeSpan systemTime,string[] split) : base(systemTime) {
            double pieceParse = 0;
            // The header plus three fields are required. Each field is parsed on its own, so an
            // empty or bad field leaves only that property unassigned.
            if (split.Length < (int)MessageFields.MaxLength)
                throw new ArgumentOutOfRangeException();

            try { 
                if (split[(int)MessageFields.Surge].Length > 0) {
                    if (Double.TryParse(split[(int)MessageFields.Surge], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out pieceParse) == true) {
                        Surge = Length.FromMetres(pieceParse);
                    }
                }

                if (split[(int)MessageFields.Sway].Length > 0) {
                    if (Double.TryParse(split[(int)MessageFields.Sway], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out pieceParse) == true) {
                        Sway = Length.FromMetres(pieceParse);
                    }
                }

                if (split[(int)MessageFields.Heave].Length > 0) {
                    if (Double.TryParse(split[(int)MessageFields.Heave], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out pieceParse) == true) {
                        Heave = Length.FromMetres(pieceParse);
                    }
                }
            }
            catch {
            }
        }

        public Length Surge { get; protected set; }
        public Length Sway { get; protected set; }
        public Length Heave { get; protected set; }

        /// <summary>
        /// The owning cycle fills these in when the sentence is decoded. Only SigmaHeave is used,
        /// in the heave observation.
        /// </summary>
        public Length SigmaSurge { get; set; }
        public Length SigmaSway { get; set; }
        public Length SigmaHeave { get; set; }

        // sometimes the GPS gets a fix even though heave is probably bogus
        // so set this from setting based on the expectation that all the
        // sentences (or none) are valid....
        public bool IsHeaveValid { get; set; }


        public static bool ThisIsMe(string header) {
            return header.Equals("$PHLIN"); 
        }

        /// <summary>
        /// IsHeaveValid starts false, so heave is withheld until a PHINF decoded later in the same
        /// cycle sets it.
        /// </summary>
        public HeaveObservation GetHeaveObservation() {
            return ((IsHeaveValid)&&Heave.IsValid) ? 
                new HeaveObservation(ActualSystemTime, Heave, SigmaHeave) : null;
        }

        /// <summary>
        /// Surge and sway must both be valid. Heave and the PHINF flag play no part here.
        /// </summary>
        public SurgeSwayObservation GetSurgeSwayObservation() {
            // if one is good, they are both good.
            return (Surge.IsValid&&Sway.IsValid) ?
                new SurgeSwayObservation(ActualSystemTime,Surge,Sway) : null;
        }
    }
}
