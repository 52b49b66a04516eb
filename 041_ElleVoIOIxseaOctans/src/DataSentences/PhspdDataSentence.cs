/*
 * Parses a PHSPD sentence of surge, sway and heave speeds in metres per second. It builds
 * horizontal, vertical and combined linear velocity observations, and the horizontal and linear
 * ones are in the sensor frame.
 */
using System;
using System.Globalization;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.IxseaOctans.DataSentences {
	public class PhspdDataSentence : NmeaSentence
    {
        public enum MessageFields {
               Header = 0,
               SurgeSpeed,
               SwaySpeed,
               HeaveSpeed,
               MaxLength                          //  maximum length of the NMEA text data
        }

        /// <summary>
        /// Gives zero values. The parsing constructor instead leaves any field it cannot parse
        /// unassigned.
        /// </summary>
        public PhspdDataSentence(TimeSpan systemTime) : base(systemTime) {
            SurgeSpeed = Speed.FromMetersPerSecond(0);
            SwaySpeed = Speed.FromMetersPerSecond(0);
            HeaveSpeed = Speed.FromMetersPerSecond(0);
        }

        public PhspdDataSentence(TimeSpan systemTime, string[] split) : base(systemTime) {
            double pieceParse = 0;
            // The header plus three speed fields are required. With fewer, it throws before any
            // parsing.
            if (split.Length < (int)MessageFields.MaxLength)
                throw new ArgumentOutOfRangeException();

            try {
                // Each speed is parsed on its own as metres per second. An empty or bad field
                // leaves only that speed unassigned.
                if (split[(int)MessageFields.SurgeSpeed].Length > 0) {
                    if (Double.TryParse(split[(int)MessageFields.SurgeSpeed], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out pieceParse) == true) {
                        SurgeSpeed = Speed.FromMetersPerSecond(pieceParse);
                    }
                }

                if (split[(int)MessageFields.SwaySpeed].Length > 0) {
                    if (Double.TryParse(split[(int)MessageFields.SwaySpeed], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out pieceParse) == true) {
                        SwaySpeed = Speed.FromMetersPerSecond(pieceParse);
                    }
                }

                if (split[(int)MessageFields.HeaveSpeed].Length > 0) {
                    if (Double.TryParse(split[(int)MessageFields.HeaveSpeed], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out pieceParse) == true) {
                        HeaveSpeed = Speed.FromMetersPerSecond(pieceParse);
                    }
                }
            }
            catch {
            }
        }

        public Speed SurgeSpeed { get; protected set; }
        public Speed SwaySpeed { get; protected set; }
        public Speed HeaveSpeed { get; protected set; }

        /// <summary>
        /// The owning cycle sets these when the sentence is decoded. They feed the horizontal and
        /// vertical observations, not the linear one.
        /// </summary>
        public Speed SigmaSurgeSpeed { get; set; }
        public Speed SigmaSwaySpeed { get; set; }
        public Speed SigmaHeaveSpeed { get; set; }

        public static bool ThisIsMe(string header) {
            return header.Equals("$PHSPD"); 
        }

        // here I should imagine you observe in the SENSOR frame so exchange surge and sway
        public VelocityHorizontalObservation GetVelocityHorizontalObservation() {
            // Sway comes first, passed through Inverse, then surge. The sigmas follow the same
            // sway-then-surge order, so each sigma stays paired with its axis.
            return (SurgeSpeed.IsValid && SwaySpeed.IsValid) ? 
                new VelocityHorizontalObservation(ActualSystemTime, ReferenceFrame.Sensor, SwaySpeed.Inverse(), SurgeSpeed,SigmaSwaySpeed,SigmaSurgeSpeed) : null;
        }

        public VelocityVerticalObservation GetVelocityVerticalObservation() {
            // Only the heave speed needs to be valid, whatever surge and sway hold.
            return (HeaveSpeed.IsValid) ? 
                new VelocityVerticalObservation(ActualSystemTime, HeaveSpeed,SigmaHeaveSpeed) : null;
        }

        public LinearVelocityObservation GetLinearVelocityObservation() {
            // Uses the same sway-inverse-then-surge order as the horizontal observation, with
            // heave added and no sigmas. All three speeds must be valid.
            return (SurgeSpeed.IsValid && SwaySpeed.IsValid && HeaveSpeed.IsValid) ? 
                new LinearVelocityObservation(ActualSystemTime, ReferenceFrame.Sensor, SwaySpeed.Inverse(), SurgeSpeed, HeaveSpeed) : null;
        }
    }
}
