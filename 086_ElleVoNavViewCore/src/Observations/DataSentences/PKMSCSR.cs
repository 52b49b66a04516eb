/*
 * Holds one PKMSCSR sentence. It carries a vehicle's control references (depth, altitude, speed,
 * course or heading), their control and guidance modes, remaining duration and distance, a mission
 * state letter and a payload relay status word. An instance is built in one of three ways: from a
 * split sentence through Create(systemTime, fields), which runs ExtractFields; from typed values
 * through the long Create overload; or as a copy of another message through Create(other), which
 * runs Update. Properties can only be set privately, so Update is the one public way to change a
 * built message. Each To…Observation method wraps one property with the base class's
 * ActualSystemTime so the value can be handed on together with its time.
 */
using System;
using System.Globalization;
using System.Collections;

using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations.DataSentences
{

    public class PKMSCSR : NmeaSentence, IMessageUtc
    {
        /// <summary>
        /// Single-letter codes for MissionState. ToMissionStateIntObservation compares against the
        /// same letters as literals, not through these properties, so a code changed here has to be
        /// changed there as well.
        /// </summary>
        public static string Configuration => "C";
        public static string Armed => "A";
        public static string Mission => "M";
        public static string EmergencyAscent => "E";
        public static string Ascent => "S";
        public static string Predicted => "P";
        public static string Other => "O";
        public static string Paused => "PAUSE";        

        /// <summary>
        /// The array needs at least 16 entries (see CheckLength), because ExtractFields indexes
        /// every position up to PayloadRelayStatus. It throws on a shorter array, or when the
        /// PosixTime or Id field will not parse.
        /// </summary>
        public static PKMSCSR Create(TimeSpan systemTime, string[] fields)
        {
            var message = new PKMSCSR(systemTime);
            message.ExtractFields(fields);
            return message;
        }

        /// <summary>
        /// The message's system time is derived from posixTime, converted first to UTC and then to
        /// system time, so the time comes from the message's own timestamp. Class is always set to
        /// "H".
        /// </summary>
        public static PKMSCSR Create(int id,
                                     double posixTime,
                                     int missionPlanLineNumber,
                                     Length depthReference,
                                     Length altitudeReference,
                                     string depthControlMode,
                                     Speed speedReference,
                                     string speedControlMode,
                                     Angle courseOrHeadingReference,
                                     string guidanceMode,
                                     TimeSpan remainingDuration,
                                     Length remainingDistance,
                                     string missionState,
                                     int payloadRelayStatus)
        {
            var timeSpan = posixTime.FromUnixTime().SystemFromUtc();
            var message = new PKMSCSR(timeSpan)
            {
                PosixTime = posixTime,
                Class = "H",
                Id = id,
                MissionPlanLineNumber = missionPlanLineNumber,
                DepthReference = depthReference,
                AltitudeReference = altitudeReference,
                DepthControlMode = depthControlMode,
                SpeedReference = speedReference,
                SpeedControlMode = speedControlMode,
                CourseOrHeadingReference = courseOrHeadingReference,
                GuidanceMode = guidanceMode,
                RemainingDuration = remainingDuration,
                RemainingDistance = remainingDistance,
                MissionState = missionState,
                PayloadRelayStatus = payloadRelayStatus
            };
            return message;
        }

        public static PKMSCSR Create(PKMSCSR other)
        {
            // The new instance gets other's system time first, and Update then copies the values.
            // Fields that Update copies only when valid or non-null keep the new instance's
            // defaults if other's are invalid or null.
            var message = new PKMSCSR(other.SystemTime);
            message.Update(other);
            return message;
        }

        private PKMSCSR(TimeSpan systemTime) : base(systemTime)
        {
        }

        /// <summary>
        /// PayloadRelayStatus is read from its field, and an empty or unparsable value gives 0.
        /// </summary>
        private void ExtractFields(string[] fields)
        {
            // PosixTime and Id use Parse rather than TryParse, so an empty or malformed field
            // throws FormatException and no message is returned. Id is parsed with the current
            // culture, while PosixTime uses the invariant culture, so "12.5" reads the same on
            // every machine.
            PosixTime = double.Parse(fields[(int)MessageFields.PosixTime], CultureInfo.InvariantCulture);
            Class = fields[(int)MessageFields.Class];
            Id = int.Parse(fields[(int)MessageFields.Id]);
            // The references go through helpers that return an Invalid value (or zero, for the
            // duration) when a field is empty, so a sentence with blank references still parses.
            DepthReference = ParseLength(fields[(int)MessageFields.DepthReference]);
            AltitudeReference = ParseLength(fields[(int)MessageFields.AltitudeReference]);
            DepthControlMode = fields[(int)MessageFields.DepthControlMode];
            SpeedReference = ParseSpeed(fields[(int)MessageFields.SpeedReference]);
            SpeedControlMode = fields[(int)MessageFields.SpeedControlMode];
            CourseOrHeadingReference = ParseAngle(fields[(int)MessageFields.CourseOrHeadingReference]);
            GuidanceMode = fields[(int)MessageFields.GuidanceMode];
            RemainingDuration = ParseSeconds(fields[(int)MessageFields.RemainingDuration]);
            RemainingDistance = ParseLength(fields[(int)MessageFields.RemainingDistance]);
            MissionState = fields[(int)MessageFields.MissionState];
            MissionPlanLineNumber = ParseInt(fields[(int)MessageFields.MissionPlanLineNumber]);
            PayloadRelayStatus = int.TryParse(fields[(int)MessageFields.PayloadRelayStatus], out int payloadRelayStatus) ? payloadRelayStatus : 0;
        }

        /// <summary>
        /// Reads metres in the invariant culture, allowing an exponent and thousands separators, so
        /// "1,250.5" gives 1250.5 m. Empty or unparsable text gives Length.Invalid. The value must
        /// not be null, because its Length is read first.
        /// </summary>
        private static Length ParseLength(string value)
        {
            var length = Length.Invalid;
            if (value.Length > 0 && double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double metres))
            {
                length = Length.FromMetres(metres);
            }
            return length;
        }

        /// <summary>
        /// Follows the same rule as ParseLength but in degrees: "045.0" gives 45 degrees, and blank
        /// text gives Angle.Invalid.
        /// </summary>
        private static Angle ParseAngle(string value)
        {
            var angle = Angle.Invalid;
            if (value.Length > 0 && double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double degrees))
            {
                angle = Angle.FromDegrees(degrees);
            }
            return angle;
        }

        /// <summary>
        /// Follows the same rule in metres per second, falling back to Speed.Invalid.
        /// </summary>
        private static Speed ParseSpeed(string value)
        {
            var speed = Speed.Invalid;
            if (value.Length > 0 && double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double msec))
            {
                speed = Speed.FromMetersPerSecond(msec);
            }
            return speed;
        }

        /// <summary>
        /// TimeSpan has no invalid marker, so blank or unparsable text yields TimeSpan.Zero, which
        /// looks the same as a real zero. For example, "90.5" gives 1 min 30.5 s.
        /// </summary>
        private static TimeSpan ParseSeconds(string value)
        {
            var timeSpan = new TimeSpan();
            if (value.Length > 0 && double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double seconds))
            {
                timeSpan = TimeSpan.FromSeconds(seconds);
            }
            return timeSpan;
        }

        /// <summary>
        /// On failure TryParse writes 0 into integer, overwriting the -1 set above, so it is the
        /// explicit return -1 that makes -1 the fallback. Parsing uses the current culture and
        /// allows surrounding whitespace and a sign; an empty string fails.
        /// </summary>
        private static int ParseInt(string value)
        {
            var integer = -1;
            if (!int.TryParse(value, out integer))
            {
                return -1;
            }
            return integer;
        }

        /// <summary>
        /// Positions after the comma split, with Header at index 0. PayloadRelayStatus is at index
        /// 15, and MessageLength equals 16, the entry count CheckLength requires.
        /// MissionPlanLineNumber is at index 4, even though ExtractFields reads it near the end.
        /// </summary>
        private enum MessageFields
        {
            Header,
            PosixTime,
            Class,
            Id,
            MissionPlanLineNumber,
            DepthReference,
            AltitudeReference,
            DepthControlMode,
            SpeedReference,
            SpeedControlMode,
            CourseOrHeadingReference,
            GuidanceMode,
            RemainingDuration,
            RemainingDistance,
            MissionState,
            PayloadRelayStatus,
            MessageLength // 16
        }
        public double PosixTime { get; private set; }

        /// <summary>
        /// Recomputed from PosixTime on every read, so it follows PosixTime after Update.
        /// </summary>
        public DateTime MessageUtc => PosixTime.FromUnixTime();

        public string Class { get; private set; }

        public int Id { get; private set; }

        public int MissionPlanLineNumber { get; private set; }

        public Length DepthReference { get; private set; }

        public Length AltitudeReference { get; private set; }

        public string DepthControlMode { get; private set; }

        public Speed SpeedReference { get; private set; }

        public string SpeedControlMode { get; private set; }

        public Angle CourseOrHeadingReference { get; private set; }

        public string GuidanceMode { get; private set; }

        public TimeSpan RemainingDuration { get; private set; }

        public Length RemainingDistance { get; private set; }

        public string MissionState { get; private set; }

        public int PayloadRelayStatus { get; private set; }

        /// <summary>
        /// Builds a new 32-bit view of PayloadRelayStatus on each read, with the least significant
        /// bit at index 0; a status of 5 sets indices 0 and 2. Changing bits in the returned array
        /// does not change the status.
        /// </summary>
        public BitArray PayloadRelayStatusBits => new BitArray(new[] { PayloadRelayStatus });
        public override DataSentenceViewModel ViewModel => new PKMSCSRViewModel(this);        

        /// <summary>
        /// Each To…Observation method builds a new object on every call, pairing one value with
        /// ActualSystemTime. Invalid Length, Speed or Angle values and fallback numbers are passed
        /// on as they are.
        /// </summary>
        public IntegerObservation ToMissionPlanLineNumberObservation()
        {
            return new IntegerObservation(ActualSystemTime, MissionPlanLineNumber);
        }

        public DistanceObservation ToDepthReferenceObservation()
        {
            return new DistanceObservation(ActualSystemTime, DepthReference);
        }

        public DistanceObservation ToAltitudeReferenceObservation()
        {
            return new DistanceObservation(ActualSystemTime, AltitudeReference);
        }

        public StringObservation ToDepthControlModeObservation()
        {
            return new StringObservation(ActualSystemTime, DepthControlMode);
        }

        public SpeedObservation ToSpeedReferenceObservation()
        {
            return new SpeedObservation(ActualSystemTime, SpeedReference);
        }

        public StringObservation ToSpeedControlModeObservation()
        {
            return new StringObservation(ActualSystemTime, SpeedControlMode);
        }

        public HeadingObservation ToHeadingReferenceObservation()
        {
            return new HeadingObservation(ActualSystemTime, CourseOrHeadingReference);
        }

        public TimeSpanObservation ToRemainingDurationObservation()
        {
            return new TimeSpanObservation(ActualSystemTime, RemainingDuration);
        }

        public DistanceObservation ToRemainingDistanceObservation()
        {
            return new DistanceObservation(ActualSystemTime, RemainingDistance);
        }

        public StringObservation ToMissionStateObservation()
        {
            return new StringObservation(ActualSystemTime, MissionState);
        }

        /// <summary>
        /// Maps the state letter to a number: C 0, A 1, M 2, E 3, S 4, P 5, O 6. Any other value,
        /// including "PAUSE" and null, keeps the starting 0, the same number that Configuration
        /// gets.
        /// </summary>
        public IntegerObservation ToMissionStateIntObservation()
        {
            int missionStateInt = 0;
            if (MissionState == "C") missionStateInt = 0;
            if (MissionState == "A") missionStateInt = 1;
            if (MissionState == "M") missionStateInt = 2;
            if (MissionState == "E") missionStateInt = 3;
            if (MissionState == "S") missionStateInt = 4;
            if (MissionState == "P") missionStateInt = 5;
            if (MissionState == "O") missionStateInt = 6;

            return new IntegerObservation(ActualSystemTime, missionStateInt);
        }

        /// <summary>
        /// Merges other into this message. Time, class, id, line number, remaining duration and
        /// distance, and payload relay status are always overwritten, even with other's fallbacks
        /// (line -1, zero duration, invalid distance). References are copied only when IsValid, and
        /// the mode and state strings only when non-null, so blank references keep the last good
        /// ones. An empty mode string is not null, so it does overwrite.
        /// </summary>
        public void Update(PKMSCSR other)
        {
            PosixTime = other.PosixTime;
            // SystemTime belongs to the base class, so the merged message takes on other's time
            // along with its values.
            SystemTime = other.SystemTime;
            Class = other.Class;
            Id = other.Id;
            MissionPlanLineNumber = other.MissionPlanLineNumber;
            if (other.DepthReference.IsValid) DepthReference = other.DepthReference;
            if (other.AltitudeReference.IsValid) AltitudeReference = other.AltitudeReference;
            if (other.DepthControlMode != null) DepthControlMode = other.DepthControlMode;
            if (other.SpeedReference.IsValid) SpeedReference = other.SpeedReference;
            if (other.SpeedControlMode != null) SpeedControlMode = other.SpeedControlMode;
            if (other.CourseOrHeadingReference.IsValid) CourseOrHeadingReference = other.CourseOrHeadingReference;
            if (other.GuidanceMode != null) GuidanceMode = other.GuidanceMode;
            RemainingDuration = other.RemainingDuration;
            RemainingDistance = other.RemainingDistance;
            if (other.MissionState != null) MissionState = other.MissionState;
            PayloadRelayStatus = other.PayloadRelayStatus;
        }

        /// <summary>
        /// True when the split sentence has at least the 16 entries that ExtractFields reads; any
        /// extra trailing entries are ignored.
        /// </summary>
        public static bool CheckLength(string[] fields)
        {
            return fields.Length >= 16;
        }
    }
}
