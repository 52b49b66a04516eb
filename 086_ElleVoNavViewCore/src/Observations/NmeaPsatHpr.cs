using System;
using System.Globalization;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// Proprietary heading, pitch and roll sentence: $PSAT,HPR,hhmmss.ss,heading,pitch,roll,type*hh.
    /// The sentence id spans the first two fields; the time field is the UTC time of day of the
    /// attitude and can be used to measure latency. An empty angle field leaves that angle Invalid.
    /// </summary>
    public class NmeaPsatHpr : NmeaSentence
    {
        private NmeaPsatHpr(TimeSpan systemTime)
            : base(systemTime)
        {
            Heading = Angle.Invalid;
            Pitch = Angle.Invalid;
            Roll = Angle.Invalid;
        }

        public NmeaPsatHpr(TimeSpan systemTime, string[] fields)
            : this(systemTime)
        {
            if (fields.Length < (int)PsatHprField.Roll + 1)
                throw new ArgumentOutOfRangeException(nameof(fields));
            if (!fields[(int)PsatHprField.Header].EndsWith("SAT") || !fields[(int)PsatHprField.SentenceId].EndsWith("HPR"))
                throw new ArgumentException("Not a PSAT,HPR sentence", nameof(fields));

            if (fields[(int)PsatHprField.Time].Length > 5)
                UtcTimeOfDay = fields[(int)PsatHprField.Time].ParseTimeOfDay();

            Heading = ParseAngle(fields[(int)PsatHprField.Heading]);
            Pitch = ParseAngle(fields[(int)PsatHprField.Pitch]);
            Roll = ParseAngle(fields[(int)PsatHprField.Roll]);

            if (fields.Length > (int)PsatHprField.Type)
                HeadingType = fields[(int)PsatHprField.Type];
        }

        public static NmeaPsatHpr Create(TimeSpan systemTime, string[] fields)
        {
            return new NmeaPsatHpr(systemTime, fields);
        }

        public TimeSpan UtcTimeOfDay { get; private set; }

        public Angle Heading { get; private set; }

        public Angle Pitch { get; private set; }

        public Angle Roll { get; private set; }

        /// <summary>
        /// Source of the heading: N for GPS, G for gyro.
        /// </summary>
        public string HeadingType { get; private set; }

        public HeadingObservation GetHeadingObservation()
        {
            return new HeadingObservation(ActualSystemTime, Heading);
        }

        public PitchRollObservation GetPitchRollObservation()
        {
            return new PitchRollObservation(ActualSystemTime, Pitch, Roll);
        }

        private static Angle ParseAngle(string field)
        {
            return double.TryParse(field, NumberStyles.Float, CultureInfo.InvariantCulture, out var value)
                ? Angle.FromDegrees(value)
                : Angle.Invalid;
        }

        private enum PsatHprField
        {
            Header = 0,
            SentenceId = 1,
            Time = 2,
            Heading = 3,
            Pitch = 4,
            Roll = 5,
            Type = 6
        }
    }
}
