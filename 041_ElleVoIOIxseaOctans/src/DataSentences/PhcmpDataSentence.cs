/*
 * Parses a PHCMP sentence into a latitude and a speed over ground, each exposed as an observation
 * stamped with the sentence's system time.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.Globalization;

namespace ElleVo.IO.IxseaOctans.DataSentences {
    public class PhcmpDataSentence : NmeaSentence {
        public enum MessageFields {
            Header= 0,
            Latitude,                           //  text decode latitude coordinate
            Hemisphere,                         //  N/S
            Speed,                              //  Speed over ground m*S-1
            Fixed,                              //  constant value 2
            MaxLength                           //  maximum length of the NMEA text data
        }

        /// <summary>
        /// Gives zero values. The parsing constructor instead leaves any field it cannot parse
        /// unassigned.
        /// </summary>
        public PhcmpDataSentence(TimeSpan systemTime) : base(systemTime) {
            Latitude = new Latitude(0);
            Speed = Speed.FromKnots(0);
        }

        public PhcmpDataSentence(TimeSpan systemTime,string[] split) : base(systemTime) {
            double pieceParse = 0;
            double pieceParse2 = 0;

            // At least five fields are needed: the header plus the four named ones. With fewer, it
            // throws before any parsing.
            if (split.Length < (int)MessageFields.MaxLength)
                throw new ArgumentOutOfRangeException();

            // Any exception raised while parsing is swallowed, and values parsed before it are
            // kept.
            try { 
                // Latitude arrives as degrees in the first two characters and minutes after them.
                // For example, 4530.00 with N gives 45 + 30/60 = 45.5 degrees north. Any
                // hemisphere other than N is taken as south. A latitude field shorter than two
                // characters makes Substring throw, which the catch absorbs.
                if (split[(int)MessageFields.Latitude].Length > 0 && split[(int)MessageFields.Hemisphere].Length>0) {
                    if (Double.TryParse(split[(int)MessageFields.Latitude].Substring(0, 2), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out pieceParse) == true && Double.TryParse(split[(int)MessageFields.Latitude].Substring(2), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out pieceParse2) == true) {
                        Latitude = new Latitude(pieceParse + pieceParse2 / 60d, (split[(int)MessageFields.Hemisphere] == "N") ? LatitudeHemisphere.North : LatitudeHemisphere.South);
                    }
                }

                // Example: a field of 1 gives about 1.944 knots.
                if (split[(int)MessageFields.Speed].Length > 0) {
                    if (Double.TryParse(split[(int)MessageFields.Speed], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out pieceParse) == true) {
                        // The field is in metres per second and is converted to knots.
                        Speed = Speed.FromMetersPerSecond(pieceParse).ToKnots();
                    }
                }
            }
            catch {
            }
        }

        public Latitude Latitude { get; protected set; }
        public Speed Speed { get; protected set; }

        public SpeedObservation GetSpeedObservation() {
            return Speed.IsValid ? new SpeedObservation(ActualSystemTime, Speed) : null;
        }

        public DoubleObservation GetLatitudeDegreesObservation() {
            return Latitude.IsValid ? new DoubleObservation(ActualSystemTime, Latitude.DecimalDegrees) : null;
        }

        /// <summary>
        /// The match is exact and case-sensitive, and includes the leading $.
        /// </summary>
        public static bool ThisIsMe(string header) {
            return header.Equals("$PHCMP"); 
        }
    }
}
