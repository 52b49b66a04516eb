/*
 * Decodes a heading, pitch and roll sentence from split fields into three angles in degrees. It
 * offers them as heading and pitch-roll observations timed at ActualSystemTime, and encodes them
 * back with two decimals.
 */
using System;
using System.Globalization;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations
{
    public class NmeaHpr : NmeaSentence
    {
        /// <summary>
        /// The time-only constructor is private, so every instance comes from decoded fields.
        /// </summary>
        NmeaHpr(TimeSpan systemTime)
            : base(systemTime)
        {
        }

        public NmeaHpr(TimeSpan systemTime, string[] fields)
            : this(systemTime)
        {
            // The length check counts the checksum as field 4, so the fields must be split on '*'
            // as well as ','; otherwise "-0.50*hh" stays joined and only four fields arrive.
            if (fields.Length < 5)
                throw new ArgumentOutOfRangeException();
            if (!fields[0].EndsWith("HPR"))
                throw new ArgumentException();
            Heading = Angle.FromDegrees(double.Parse(fields[(int)HprField.Heading], NumberStyles.Any, CultureInfo.InvariantCulture));
            Pitch = Angle.FromDegrees(double.Parse(fields[(int)HprField.Pitch], NumberStyles.Any, CultureInfo.InvariantCulture));
            Roll = Angle.FromDegrees(double.Parse(fields[(int)HprField.Roll], NumberStyles.Any, CultureInfo.InvariantCulture));
        }
        public Angle Heading { get; private set; }

        public Angle Pitch { get; private set; }

        public Angle Roll { get; private set; }

        public override DataSentenceViewModel ViewModel
        {
            get
            {
                return new NmeaHprViewModel(this);
            }
        }

        public HeadingObservation GetHeadingObservation()
        {
            return new HeadingObservation(ActualSystemTime, Heading);
        }
        public PitchRollObservation GetPitchRollObservation()
        {
            return new PitchRollObservation(ActualSystemTime, Pitch, Roll);
        }
        public override string CodeSentence()
        {
            // A blank TalkerId is set to NV on the object; each angle is rounded to two decimals,
            // so 123.456° is written as 123.46.
            if (string.IsNullOrWhiteSpace(TalkerId))
                TalkerId = "NV";
            string s = string.Format(CultureInfo.InvariantCulture, "${0}HPR,{1:0.00},{2:0.00},{3:0.00}*", TalkerId, Heading.DecimalDegrees, Pitch.DecimalDegrees,Roll.DecimalDegrees);
            return s + GetChecksum(s) + "\r\n";
        }
        enum HprField
        {
            Header = 0,
            Heading = 1,
            Pitch = 2,
            Roll = 3,
            Checksum = 4,
            FieldCount = 5
        }
    }
}
