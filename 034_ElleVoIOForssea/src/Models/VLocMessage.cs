/*
 * Parses one comma-split VLOC or VLOC_ABS sentence into marker position, attitude and
 * standard-deviation values, and turns them into observation objects. The constructor picks the
 * layout from the header suffix and builds a UTC timestamp from the time and date fields. It reads
 * the fields both layouts share by the VLOC indices, and reads the layout-specific fields from an
 * index offset. ParseStdDeviations reads the trailing standard deviations and MEMS angles, marking
 * any absent trailing field Invalid. The Get...Observation methods read these properties
 * afterwards and return null when an angle they need is Invalid, so callers can skip them.
 */
using System;
using System.Globalization;
using ElleVo.IO.Forssea.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Forssea.Models
{
    /// <summary>
    /// Sentence layouts, told apart by the header suffix; VLOC_ABS carries three extra absolute
    /// angles after Yaw.
    /// </summary>
    enum MessageType
    {
        VLOC,
        VLOC_ABS
    };

    class VLocMessage : NmeaSentence, IMessageUtc
    {
        /// <summary>
        /// Field positions in a split VLOC sentence, from Header at 0 to MemsPitch at 21; the
        /// constructor also uses these indices for the fields both layouts share, Header through
        /// Yaw.
        /// </summary>
        private enum VlocMessageFields
        {
            Header,
            MarkerCount,
            UtcTime,
            Month,
            Day,
            Year,
            Id,
            Trust,
            X,
            Y,
            Z,
            Roll,
            Pitch,
            Yaw,
            XStdDev,
            YStdDev,
            ZStdDev,
            RollStdDev,
            PitchStdDev,
            YawStdDev,
            MemsRoll,
            MemsPitch
        }

        /// <summary>
        /// Same as VLOC up to Yaw at 13, then AbsoluteRoll, AbsolutePitch and AbsoluteHeading at 14
        /// to 16, which moves XStdDev from 14 to 17 and MemsPitch from 21 to 24.
        /// </summary>
        private enum VlocAbsMessageFields
        {
            Header,
            MarkerCount,
            UtcTime,
            Month,
            Day,
            Year,
            Id,
            Trust,
            X,
            Y,
            Z,
            Roll,
            Pitch,
            Yaw,
            AbsoluteRoll,
            AbsolutePitch,
            AbsoluteHeading,
            XStdDev,
            YStdDev,
            ZStdDev,
            RollStdDev,
            PitchStdDev,
            YawStdDev,
            MemsRoll,
            MemsPitch
        }

        /// <summary>
        /// Throws on a short array, an unknown header, an unparsable required number or an
        /// impossible date, so a constructed message always has its type, time and pose fields set.
        /// </summary>
        public VLocMessage(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            // YStdDev is 15, so arrays with fewer than 15 fields are rejected here before any
            // index is read.
            if (split.Length < (int)VlocMessageFields.YStdDev)
                throw new ArgumentOutOfRangeException();

            if (split[(int)VlocMessageFields.Header].EndsWith("VLOC"))
            {
                MessageType = MessageType.VLOC;
            }
            else if (split[(int)VlocMessageFields.Header].EndsWith("VLOC_ABS"))
            {
                MessageType = MessageType.VLOC_ABS;
            }
            else
            {
                throw new ArgumentException();
            }

            MarkerCount = int.Parse(split[(int)VlocMessageFields.MarkerCount]);
            var utcTime = NmeaUtilities.ParseTimeOfDay(split[(int)VlocMessageFields.UtcTime]);

            //odd issue where month and day are swapped on occasion
            var day = int.Parse(split[(int)VlocMessageFields.Day]);
            var month = int.Parse(split[(int)VlocMessageFields.Month]);
            var year = int.Parse(split[(int)VlocMessageFields.Year]);

            var dt = DateTime.UtcNow;
            // The parsed day and month are checked against today's UTC date and swapped when one
            // looks like the other. On 5 March (month 3, day 5), a sentence with Month 5 and Day 3
            // has day 3 != 5 and 3 == 3, so it becomes month 3, day 5; fields matching neither
            // today's day nor month are left as sent.
            if ((day != dt.Day && day == dt.Month) ||
                (month != dt.Month && month == dt.Day))
            {
                var tmp = month;
                month = day;
                day = tmp;
            }

            // Midnight of the parsed date plus the time of day; an impossible date such as month
            // 13 throws from the DateTime constructor.
            UtcDateTime = new DateTime(year, month, day, 0, 0, 0, DateTimeKind.Utc) + utcTime;

            // VlocStrategy.Decode overwrites this in its object initializer, which runs after this
            // constructor, and recomputes it from the sentence time only when UseSentenceTime is
            // set.
            Latency = LatencyFromMessageTime(systemTime, UtcDateTime);
            MarkerId = int.Parse(split[(int)VlocMessageFields.Id]);
            Trust = int.Parse(split[(int)VlocMessageFields.Trust]);

            // Parsed with the invariant culture, so '.' is the decimal separator whatever the
            // machine locale; positions are metres and angles degrees.
            X = Common.Units.Length.FromMetres(double.Parse(split[(int)VlocMessageFields.X], NumberStyles.Any, CultureInfo.InvariantCulture));
            Y = Common.Units.Length.FromMetres(double.Parse(split[(int)VlocMessageFields.Y], NumberStyles.Any, CultureInfo.InvariantCulture));
            Z = Common.Units.Length.FromMetres(double.Parse(split[(int)VlocMessageFields.Z], NumberStyles.Any, CultureInfo.InvariantCulture));
            Roll = Common.Units.Angle.FromDegrees(double.Parse(split[(int)VlocMessageFields.Roll], NumberStyles.Any, CultureInfo.InvariantCulture));
            Pitch = Common.Units.Angle.FromDegrees(double.Parse(split[(int)VlocMessageFields.Pitch], NumberStyles.Any, CultureInfo.InvariantCulture));
            Yaw = Common.Units.Angle.FromDegrees(double.Parse(split[(int)VlocMessageFields.Yaw], NumberStyles.Any, CultureInfo.InvariantCulture));

            // For VLOC the absolute angles become Invalid, so the absolute getters return null,
            // and standard deviations start at 14; for VLOC_ABS they start at 17, after the
            // absolute angles.
            if (MessageType == MessageType.VLOC)
            {
                AbsRoll = Common.Units.Angle.Invalid;
                AbsPitch = Common.Units.Angle.Invalid;
                AbsHeading = Common.Units.Angle.Invalid;
                ParseStdDeviations(split, (int)VlocMessageFields.XStdDev);
            }
            else if (MessageType == MessageType.VLOC_ABS)
            {
                AbsRoll = Common.Units.Angle.FromDegrees(double.Parse(split[(int)VlocAbsMessageFields.AbsoluteRoll], NumberStyles.Any, CultureInfo.InvariantCulture));
                AbsPitch = Common.Units.Angle.FromDegrees(double.Parse(split[(int)VlocAbsMessageFields.AbsolutePitch], NumberStyles.Any, CultureInfo.InvariantCulture));
                AbsHeading = Common.Units.Angle.FromDegrees(double.Parse(split[(int)VlocAbsMessageFields.AbsoluteHeading], NumberStyles.Any, CultureInfo.InvariantCulture));
                ParseStdDeviations(split, (int)VlocAbsMessageFields.XStdDev);
            }
        }

        /// <summary>
        /// Reads X, Y and Z standard deviations from offset to offset + 2 without a length check,
        /// then five optional fields, each guarded by the array length. Example: an 18-field VLOC
        /// sentence (offset 14) yields RollStdDev from index 17, while the pitch and yaw deviations
        /// and both MEMS angles become Invalid.
        /// </summary>
        private void ParseStdDeviations(string[] split, int offset)
        {
            XStdDev = Common.Units.Length.FromMetres(double.Parse(split[offset], NumberStyles.Any, CultureInfo.InvariantCulture));
            YStdDev = Common.Units.Length.FromMetres(double.Parse(split[offset + 1], NumberStyles.Any, CultureInfo.InvariantCulture));
            ZStdDev = Common.Units.Length.FromMetres(double.Parse(split[offset + 2], NumberStyles.Any, CultureInfo.InvariantCulture));

            //some firmware variant didn't have the following, so add backward support
            if (split.Length > offset + 3)
                RollStdDev = Common.Units.Angle.FromDegrees(double.Parse(split[offset + 3], NumberStyles.Any, CultureInfo.InvariantCulture));
            else
                RollStdDev = Common.Units.Angle.Invalid;

            if (split.Length > offset + 4)
                PitchStdDev = Common.Units.Angle.FromDegrees(double.Parse(split[offset + 4], NumberStyles.Any, CultureInfo.InvariantCulture));
            else
                PitchStdDev = Common.Units.Angle.Invalid;

            if (split.Length > offset + 5)
                YawStdDev = Common.Units.Angle.FromDegrees(double.Parse(split[offset + 5], NumberStyles.Any, CultureInfo.InvariantCulture));
            else
                YawStdDev = Common.Units.Angle.Invalid;

            if (split.Length > offset + 6)
                MemsRoll = Common.Units.Angle.FromDegrees(double.Parse(split[offset + 6], NumberStyles.Any, CultureInfo.InvariantCulture));
            else
                MemsRoll = Common.Units.Angle.Invalid;

            if (split.Length > offset + 7)
                MemsPitch = Common.Units.Angle.FromDegrees(double.Parse(split[offset + 7], NumberStyles.Any, CultureInfo.InvariantCulture));
            else
                MemsPitch = Common.Units.Angle.Invalid;
        }

        public MessageType MessageType { get; }
        public DateTime UtcDateTime { get; }
        public DateTime MessageUtc => UtcDateTime;

        public int MarkerCount { get; set; }
        public int MarkerId { get; set; }
        public int Trust { get; set; }
        public Common.Units.Length X { get; set; }
        public Common.Units.Length Y { get; set; }
        public Common.Units.Length Z { get; set; }
        public Common.Units.Angle Roll { get; set; }
        public Common.Units.Angle Pitch { get; set; }
        public Common.Units.Angle Yaw { get; set; }
        public Common.Units.Angle AbsRoll { get; set; }
        public Common.Units.Angle AbsPitch { get; set; }
        public Common.Units.Angle AbsHeading { get; set; }
        public Common.Units.Length XStdDev { get; set; }
        public Common.Units.Length YStdDev { get; set; }
        public Common.Units.Length ZStdDev { get; set; }
        public Common.Units.Angle RollStdDev { get; set; }
        public Common.Units.Angle PitchStdDev { get; set; }
        public Common.Units.Angle YawStdDev { get; set; }
        public Common.Units.Angle MemsRoll { get; set; }
        public Common.Units.Angle MemsPitch { get; set; }

        /// <summary>
        /// Always returns an observation, copying every value including Invalid ones; the absolute
        /// angles become the marker pitch, roll and heading.
        /// </summary>
        public VisualPositionObservation GetVisualPositionObservation()
        {
            return new VisualPositionObservation(ActualSystemTime)
            {
                MarkerCount = MarkerCount,
                Trust = Trust,
                MarkerId = MarkerId.ToString(),
                X = X, Y = Y, Z = Z,
                Roll = Roll, Pitch = Pitch, Yaw = Yaw,
                XStdDev = XStdDev, YStdDev = YStdDev, ZStdDev = ZStdDev,
                RollStdDev = RollStdDev, PitchStdDev = PitchStdDev, YawStdDev = YawStdDev,
                MarkerPitch = AbsPitch, MarkerRoll = AbsRoll, MarkerHeading = AbsHeading,
                MemsRoll = MemsRoll, MemsPitch = MemsPitch
            };
        }

        /// <summary>
        /// Returns null for VLOC sentences; the heading's uncertainty is YawStdDev, which is
        /// Invalid on short sentences.
        /// </summary>
        public HeadingObservation GetAbsoluteHeadingObservation()
        {
            if (!AbsHeading.IsValid)
                return null;

            return new HeadingObservation(ActualSystemTime, AbsHeading, YawStdDev);
        }

        public PitchRollObservation GetAbsoluteMarkerPitchRollObservation()
        {
            if (!AbsPitch.IsValid || !AbsRoll.IsValid)
                return null;

            return new PitchRollObservation(ActualSystemTime, AbsPitch, AbsRoll, PitchStdDev, RollStdDev);
        }

        public YawObservation GetRelativeYawObservation()
        {
            if (!Yaw.IsValid)
                return null;

            return new YawObservation(ActualSystemTime, Yaw, YawStdDev);
        }

        public PitchRollObservation GetRelativeMarkerPitchRollObservation()
        {
            if (!Pitch.IsValid || !Roll.IsValid)
                return null;

            return new PitchRollObservation(ActualSystemTime, Pitch, Roll, PitchStdDev, RollStdDev);
        }

        /// <summary>
        /// Built from the MEMS angles alone, with no standard deviations; null when either MEMS
        /// field was missing from the sentence.
        /// </summary>
        public PitchRollObservation GetCameraPitchRollObservation()
        {
            if (!MemsPitch.IsValid || !MemsRoll.IsValid)
                return null;

            return new PitchRollObservation(ActualSystemTime, MemsPitch, MemsRoll);
        }

        public LeverArmObservation GetLeverArmObservation()
        {
            return new LeverArmObservation(ActualSystemTime, X, Y, Z, XStdDev, YStdDev, ZStdDev);
        }

        public override DataSentenceViewModel ViewModel => new VLocMessageViewModel(this);

        /// <summary>
        /// Uses the same suffix tests as the constructor, so a header accepted here passes the
        /// constructor's header check.
        /// </summary>
        public static bool ThisIsMe(string header)
        {
            return header.EndsWith("VLOC") || header.EndsWith("VLOC_ABS");
        }
    }
}
