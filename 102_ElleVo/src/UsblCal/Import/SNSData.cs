using System;
using System.Globalization;

namespace ElleVo.UsblCal.Import;

    /// <summary>
    /// The SNS message contains information about attitude and status at the beacon reference position. This position may either be at the HiPAP face (internal) or at an external sensor. 
    /// </summary>

    public class SNSData
    {
        public bool IsTimeUtc { get; set; }
        public bool IsSoundVelocityProfileUsed { get; set; }
        public bool IsTimeSynced { get; set; }
        public TimeSpan MessageTime { get; set; }
        public string? Pos_item { get; set; }                        // Position source for Beacon (i-Internal, RP, P1-P4, x-No system found)
        public string? Tp_code { get; private set; }                 // Transponder code %s8 
        public int Transceiver { get; set; }                        // Transceiver code
        public int Transducer { get; set; }                         // Transducer code (0 if no sensor)
        public Common.Units.Angle VesselRoll { get; set; }                                // Vessel roll
        public Common.Units.Angle VesselPitch { get; set; }                           // Vessel pitch
        public Common.Units.Length VesselHeave { get; set; }                              // Vessel heave
        public Common.Units.Angle VesselHeading { get; set; }                             // Vessel heading
        public int Tag { get; private set; }                                     // TAG 00-99
        public TimeSpan Age { get; set; }

        /// <summary>
        /// The fields in the message.
        /// </summary>
        private enum Field
        {
            /// <summary>
            /// Message identifier.
            /// </summary>
            Id = 0,

            /// <summary>
            /// Time of data associated with the range measurement, UTC or 64 System time
            /// </summary>
            Time = 1,

            /// <summary>
            /// Position item
            /// </summary>
            PosItem = 2,

            /// <summary>
            /// Transceiver code
            /// </summary>
            Transceiver = 3,

            /// <summary>
            /// Transducer code
            /// </summary>
            Transducer = 4,

            /// <summary>
            /// Vessel roll
            /// </summary>
            Roll = 5,

            /// <summary>
            /// Vessel pitch
            /// </summary>
            Pitch = 6,

            /// <summary>
            /// Vessel heave
            /// </summary>
            Heave = 7,

            /// <summary>
            /// Vessel heading
            /// </summary>
            Heading = 8,

            /// <summary>
            /// Transaction tag
            /// </summary>
            Tag = 9,

            /// <summary>
            /// Message parameters
            /// </summary>
            Parameters = 10,

            /// <summary>
            /// Time of last contact with the transceiver
            /// </summary>
            TimeAge = 11,

            /// <summary>
            /// Spare
            /// </summary>
            Spare1 = 12,

            /// <summary>
            /// Master/slave option
            /// </summary>
            MasterSlave = 13,

            /// <summary>
            /// The maximum number of fields in the message.
            /// </summary>
            MaxLength = 14
        }

        /// <summary>
        /// Fields are split on commas, with no checksum handling. Empty fields leave their
        /// properties at default values, so roll, pitch, heave and heading stay at their default
        /// value when missing.
        /// </summary>
        public SNSData(string line)
        {
            var spl = line.Split(',');

            // A time field of five characters or fewer is skipped, and MessageTime stays zero. The
            // caller still builds an epoch from it, which stamps that epoch at midnight.
            if (spl[1].Length > 5) //there is sometimes a TOA preceding this which this can throw on.
            {
                var hours = int.Parse(spl[1].Substring(0, 2));
                var minutes = int.Parse(spl[1].Substring(2, 2));
                var seconds = int.Parse(spl[1].Substring(4, 2));
                // The fraction after the seconds is scaled to milliseconds; for example "101500.5"
                // gives 500 ms.
                var milliseconds = spl[1].Length > 6 ? (int)(double.Parse(spl[1].Substring(6), CultureInfo.InvariantCulture) * 1000) : 0;
                MessageTime = new TimeSpan(0, hours, minutes, seconds, milliseconds);
            }

            Pos_item = spl[2];
            if (!String.IsNullOrEmpty(spl[3]))
            {
                Transceiver = int.Parse(spl[3]);
            }

            if (!String.IsNullOrEmpty(spl[4]))
            {
                Transducer = int.Parse(spl[4]);
            }

            if (!String.IsNullOrEmpty(spl[5]))
            {
                VesselRoll = new Common.Units.Angle(double.Parse(spl[5], CultureInfo.InvariantCulture), Common.Units.AngleUnit.Degree); //Roll +ve to port (looking along vessel heading)
            }

            if (!String.IsNullOrEmpty(spl[6]))
            {
                VesselPitch = new Common.Units.Angle(double.Parse(spl[6], CultureInfo.InvariantCulture), Common.Units.AngleUnit.Degree); //Pitch +ve bow up
            }

            if (!String.IsNullOrEmpty(spl[7]))
            {
                // Heave is built with the Length constructor directly. The caller checks IsValid
                // on it before use, so a missing heave stays at its default value.
                VesselHeave = new Common.Units.Length(double.Parse(spl[7], CultureInfo.InvariantCulture));
            }

            if (!String.IsNullOrEmpty(spl[8]))
            {
                VesselHeading = new Common.Units.Angle(double.Parse(spl[8], CultureInfo.InvariantCulture), Common.Units.AngleUnit.Degree);
            }

            if (!String.IsNullOrEmpty(spl[9]))
            {
                // Tag must match the PPQ and POP tags for the same fix. When the tag field is
                // empty, Tag stays 0 and can still match a tag-0 message.
                Tag = int.Parse(spl[9]);
            }

            if (!String.IsNullOrEmpty(spl[10]))
            {
                // The parameter field is hex, and bits 5, 6 and 7 carry the UTC,
                // sound-velocity-profile and time-sync flags. For example "E0" sets all three, and
                // "20" sets only UTC.
                int sensorParameterByte = int.Parse(spl[10], NumberStyles.HexNumber);
                IsTimeUtc = ((sensorParameterByte >> 5) & 1) == 1;
                IsSoundVelocityProfileUsed = ((sensorParameterByte >> 6) & 1) == 1;
                IsTimeSynced = ((sensorParameterByte >> 7) & 1) == 1;
            }
        }
    }
