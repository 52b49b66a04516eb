/*
 * Parses one split PZUPT sentence into typed, read-only values for a Halo camera reading. The
 * public Create factory passes the split fields to the constructor, which first rejects arrays
 * that fail IsExpectedFormat and then fills each property through one of four small converters
 * keyed by the FieldIndex positions. Blank or missing fields never throw: text becomes an empty
 * string, integers become -1, lengths become Length.Invalid and angles become Angle.Empty. Numbers
 * that do not parse become Length.Invalid or Angle.Invalid. The ViewModel property wraps the
 * finished sentence for display.
 */
using System;
using System.Globalization;
using ElleVo.Common.Units;
using ElleVo.IO.Zupt.HaloCam.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;


namespace ElleVo.IO.Zupt.HaloCam.Models
{
    public class HaloCamDataSentence : NmeaSentence
    {
        // 23:35:51.447  $PZUPT,Halo,Measuring,0.00,0.000,0.475,0.0,NaN,0.0,NaN,NaN,NaN,-1,empty,-0.254,-0.190,0.265,0.0,0.0,0.0,*09
        public const string MessageId = "PZUPT";
        /// <summary>
        /// Requires at least FieldCount (21) entries and a first field ending in the message id, so
        /// a leading dollar sign or any other prefix before PZUPT still matches.
        /// </summary>
        public static bool IsExpectedFormat(string[] fields)
        {
            return fields.Length >= (int)FieldIndex.FieldCount && fields[0].EndsWith(MessageId);
        }

        /// <summary>
        /// Positions of each value in the array made by splitting the sentence on commas and the
        /// asterisk; index 0 holds the message id with its prefix.
        /// </summary>
        private enum FieldIndex
        {
            PZUPT = 0,
            DEVICE_ID = 1,
            DEVICE_STATUS = 2,
            DEPTH = 3,
            HEIGHT = 4,
            STICK_UP_HEIGHT = 5,
            PITCH = 6,
            PITCH_QC = 7,
            ROLL = 8,
            ROLL_QC = 9,
            TILT_AMP = 10,
            TILT_DIRECTION = 11,
            TOTAL_OF_TARGETS_SEEN = 12,
            CONDUCTOR_ID = 13,
            CAM_REL_X = 14,
            CAM_REL_Y = 15,
            CAM_REL_Z = 16,
            CAM_REL_ROLL = 17,
            CAM_REL_PITCH = 18,
            CAM_REL_YAW = 19,
            CHECKSUM = 20,
            FieldCount = CHECKSUM + 1
        };
        private static bool IsFieldValid(string[] fields, FieldIndex fieldIndex)
        {
            // Checks null, then array length, then blank content, so the index is read only once
            // it is known to be in range.
            return fields != null && fields.Length > (int)fieldIndex && !string.IsNullOrWhiteSpace(fields[(int)fieldIndex]);
        }
        private static string ToString(string[] fields, FieldIndex fieldIndex)
        {
            return (IsFieldValid(fields, fieldIndex)) ? fields[(int)fieldIndex] : string.Empty;
        }
        private static int ToInt(string[] fields, FieldIndex fieldIndex)
        {
            // A blank field, an unparseable one and a sent value of -1 all give -1, so callers
            // cannot tell them apart.
            return (IsFieldValid(fields, fieldIndex) && int.TryParse(fields[(int)fieldIndex], out int i)) ? i : -1;
        }
        private static Length ToLength(string[] fields, FieldIndex fieldIndex)
        {
            // Parsing uses the invariant culture, so a dot is the decimal separator on any machine
            // locale; for example 0.475 becomes a length of 0.475 metres.
            return (IsFieldValid(fields, fieldIndex) && double.TryParse(fields[(int)fieldIndex], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double d) ? Length.FromMetres(d) : Length.Invalid);
        }
        private static Angle ToAngle(string[] fields, FieldIndex fieldIndex)
        {
            // Unlike ToLength, this tells a blank field (Angle.Empty) apart from text that does
            // not parse as a number (Angle.Invalid).
            return (IsFieldValid(fields, fieldIndex))
                ? (double.TryParse(fields[(int)fieldIndex], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double d)
                    ? Angle.FromDegrees(d) : Angle.Invalid)
                : Angle.Empty;
        }

        public static HaloCamDataSentence Create(TimeSpan systemTime, string[] fields)
        {
            return new HaloCamDataSentence(systemTime, fields);
        }

        protected HaloCamDataSentence(TimeSpan systemTime, string[] fields) : base(systemTime)
        {
            // The format check runs before any field is read, so every index below is in range;
            // callers must expect this exception for short or foreign sentences.
            if (!IsExpectedFormat(fields)) { throw new ArgumentException("Invalid message type"); }

            DeviceId = ToString(fields, FieldIndex.DEVICE_ID);
            DeviceStatus = ToString(fields, FieldIndex.DEVICE_STATUS);
            Depth = ToLength(fields, FieldIndex.DEPTH);
            Height = ToLength(fields, FieldIndex.HEIGHT);
            StickUpHeight = ToLength(fields, FieldIndex.STICK_UP_HEIGHT);
            Pitch = ToAngle(fields, FieldIndex.PITCH);
            PitchQc = ToAngle(fields, FieldIndex.PITCH_QC);
            Roll = ToAngle(fields, FieldIndex.ROLL);
            RollQc = ToAngle(fields, FieldIndex.ROLL_QC);
            TiltAmplitude = ToAngle(fields, FieldIndex.TILT_AMP);
            TiltDirection = ToAngle(fields, FieldIndex.TILT_DIRECTION);
            TotalOfTargetsSeen = ToInt(fields, FieldIndex.TOTAL_OF_TARGETS_SEEN);
            ConductorId = ToString(fields, FieldIndex.CONDUCTOR_ID);
            CamRelX = ToLength(fields, FieldIndex.CAM_REL_X);
            CamRelY = ToLength(fields, FieldIndex.CAM_REL_Y);
            CamRelZ = ToLength(fields, FieldIndex.CAM_REL_Z);
            CamRelRoll = ToAngle(fields, FieldIndex.CAM_REL_ROLL);
            CamRelPitch = ToAngle(fields, FieldIndex.CAM_REL_PITCH);
            CamRelYaw = ToAngle(fields, FieldIndex.CAM_REL_YAW);
        }

        public string DeviceId { get; }

        public string DeviceStatus { get; }

        public Length Depth { get; }

        public Length Height { get;}

        public Length StickUpHeight { get;  }

        public Angle Pitch { get; }

        public Angle PitchQc { get; }

        public Angle Roll { get; }

        public Angle RollQc { get; }

        public Angle TiltAmplitude { get; }

        public Angle TiltDirection { get; }

        public int TotalOfTargetsSeen { get; }

        /// <summary>
        /// Kept as raw text, so a placeholder word sent by the device is stored as is rather than
        /// treated as missing.
        /// </summary>
        public string ConductorId { get; }

        public Length CamRelX { get; }
        public Length CamRelY { get; }

        public Length CamRelZ { get; }

        public Angle CamRelRoll { get; }

        public Angle CamRelPitch { get; }

        public Angle CamRelYaw { get; }

        public override DataSentenceViewModel ViewModel
		{
			// Builds a new view model on every read.
			get { return new HaloCamViewModel(this); }
		}
	}
}
