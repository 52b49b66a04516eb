/*
 * Parses a PHROT sentence of roll, pitch and heading rates in degrees per second, and combines
 * them into one angular-velocity observation in the vessel frame.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.Globalization;

namespace ElleVo.IO.IxseaOctans.DataSentences {
    public class PhrotDataSentence : NmeaSentence
        {
        public enum MessageFields {
            Header= 0,
            RollSpeed,
            PitchSpeed,
            HeadingSpeed,
            MaxLength                           //  maximum length of the NMEA text data
        }

        public PhrotDataSentence(TimeSpan systemTime) : base(systemTime) {
        }

        public PhrotDataSentence(TimeSpan systemTime,string[] split) : base(systemTime) {
            double pieceParse = 0;
            // The header plus three rate fields are required. With fewer, it throws before any
            // parsing.
            if (split.Length < (int)MessageFields.MaxLength)
                throw new ArgumentOutOfRangeException();

            try { 
                // Each rate is parsed on its own. An empty or bad field leaves that rate
                // unassigned.
                if (split[(int)MessageFields.RollSpeed].Length > 0) {
                    if (Double.TryParse(split[(int)MessageFields.RollSpeed], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out pieceParse) == true) {
                        RollSpeed = AngularVelocity.FromDegreesPerSecond(pieceParse);
                    }
                }
                // The pitch rate is negated as it is read. For example, a field of 2.5 is stored
                // as -2.5 degrees per second.
                if (split[(int)MessageFields.PitchSpeed].Length > 0) {
                    if (Double.TryParse(split[(int)MessageFields.PitchSpeed], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out pieceParse) == true) {
                        PitchSpeed = AngularVelocity.FromDegreesPerSecond(pieceParse*-1);
                    }
                }
                if (split[(int)MessageFields.HeadingSpeed].Length > 0) {
                    if (Double.TryParse(split[(int)MessageFields.HeadingSpeed], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out pieceParse) == true) {
                        HeadingSpeed = AngularVelocity.FromDegreesPerSecond(pieceParse);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public AngularVelocity PitchSpeed { get; protected set; }
        public AngularVelocity RollSpeed { get; protected set; }
        public AngularVelocity HeadingSpeed { get; protected set; }

        public bool IsValid { get; set; }

        public static bool ThisIsMe(string header) {
            return header.Equals("$PHROT"); 
        }

        // heading speed is in the sensor frame, so it must be inverted
        public AngularVelocityObservation GetAngularVelocityObservation() {
            // All three rates must be valid. The arguments go in the order pitch, roll, heading.
            // The heading rate is passed through Inverse here, while pitch was already negated at
            // parse time.
            return (PitchSpeed.IsValid && RollSpeed.IsValid && HeadingSpeed.IsValid) ? 
                new AngularVelocityObservation(ActualSystemTime, ReferenceFrame.Vessel, PitchSpeed, RollSpeed,HeadingSpeed.Inverse()) : null;
        }
    }
}
