using System;
using System.Globalization;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.IO.Kongsberg.S90.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Kongsberg.S90.Models
{
    /// <summary>
    /// One S90 position sentence, split on commas and the checksum star:
    /// header, UTC time (hhmmss.ss), latitude (ddmm.mmm), N/S, longitude (dddmm.mmm), E/W,
    /// depth (m), speed over ground (knots), course over ground (degrees). An empty field leaves
    /// its value invalid (depth null).
    /// </summary>
    [DataSentenceDescriptor("S90")]
    internal class S90Message : DataSentence
    {
        private enum Fields
        {
            Header = 0,
            Time = 1,
            Latitude = 2,
            LatitudeHemisphere = 3,
            Longitude = 4,
            LongitudeHemisphere = 5,
            Depth = 6,
            SpeedOverGround = 7,
            CourseOverGround = 8,
            NumberOfFields = 9
        }

        public S90Message(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            if (split.Length < (int)Fields.NumberOfFields)
            {
                throw new ArgumentOutOfRangeException(nameof(split), $"S90 sentence has {split.Length} fields, expected {(int)Fields.NumberOfFields}");
            }

            Header = split[(int)Fields.Header];
            UtcTimeOfDay = Has(split, Fields.Time) ? split[(int)Fields.Time].ParseTimeOfDay() : TimeSpan.Zero;
            Latitude = Has(split, Fields.Latitude)
                ? split[(int)Fields.Latitude].ParseLatitude(split[(int)Fields.LatitudeHemisphere])
                : Latitude.Invalid;
            Longitude = Has(split, Fields.Longitude)
                ? split[(int)Fields.Longitude].ParseLongitude(split[(int)Fields.LongitudeHemisphere])
                : Longitude.Invalid;
            Depth = Has(split, Fields.Depth) ? Length.FromMetres(Parse(split, Fields.Depth)) : null;
            SpeedOverGround = Has(split, Fields.SpeedOverGround) ? Speed.FromKnots(Parse(split, Fields.SpeedOverGround)) : Speed.Invalid;
            CourseOverGround = Has(split, Fields.CourseOverGround) ? Angle.FromDegrees(Parse(split, Fields.CourseOverGround)) : Angle.Invalid;
        }

        public string Header { get; }

        public TimeSpan UtcTimeOfDay { get; }

        /// <summary>
        /// The sentence carries the time of day only; the date comes from the time controller.
        /// </summary>
        public DateTime UtcDateTime => TimeController.UtcDateTimeFromUtcTimeOfDay(UtcTimeOfDay);

        public Latitude Latitude { get; }

        public Longitude Longitude { get; }

        public Length? Depth { get; }

        public Speed SpeedOverGround { get; }

        public Angle CourseOverGround { get; }

        public override DataSentenceViewModel ViewModel => new S90MessageViewModel(this);

        private static bool Has(string[] split, Fields field) => !string.IsNullOrWhiteSpace(split[(int)field]);

        private static double Parse(string[] split, Fields field) =>
            double.Parse(split[(int)field], NumberStyles.Float, CultureInfo.InvariantCulture);
    }
}
