/*
 * Holds one heave value in metres parsed from an HEV sentence. Because the constructor is private,
 * instances come only from the Create factory. Create checks the length and header before parsing,
 * so a returned object always has Heave set. The heave can then be handed on as a HeaveObservation
 * or a plain DistanceObservation with the same system time.
 */
namespace ElleVo.NavViewCore.Observations.DataSentences
{
    using System;
    using System.Globalization;
    using System.Linq;
    using ElleVo.Common.Units;

    public class NmeaHev : DataSentence
    {
        private enum HevField
        {
            Header = 0,
            Heave = 1,

            FieldCount = 2,
        }

        /// <summary>
        /// Create an HEV object from input data.
        /// </summary>
        /// <param name="systemTime">The system time.</param>
        /// <param name="fields">The fields.</param>
        /// <returns>An NMEA Hev object representing the supplied data.</returns>
        public static NmeaHev Create(TimeSpan systemTime, string[] fields)
        {
            // FieldCount is 2, so the header and the heave value are both required; extra fields
            // are ignored.
            if (fields.Length < (int)HevField.FieldCount)
            {
                throw new ArgumentOutOfRangeException($"{nameof(fields)} must have at least {HevField.FieldCount} parts - fields is {fields.Length}");
            }

            if (!fields[0].EndsWith("HEV"))
            {
                throw new ArgumentException("invalid header");
            }

            var result = new NmeaHev(systemTime);
            result.ExtractFields(fields);
            return result;
        }

        private NmeaHev(TimeSpan systemTime)
            : base(systemTime)
        {
        }

        /// <summary>
        /// An empty or unparsable heave field throws out of Create, so no partly built object
        /// escapes.
        /// </summary>
        private void ExtractFields(string[] fields)
        {
            // Parsed with the invariant culture, like most other sentences.
            this.Heave = Length.FromMetres(double.Parse(fields[1], CultureInfo.InvariantCulture));
        }
        
        public Length Heave { get; private set; }

        /// <summary>
        /// Both observation methods pass ActualSystemTime, so either kind can be matched in time
        /// with other sensors.
        /// </summary>
        public HeaveObservation GetHeaveObservation()
        {
            return new HeaveObservation(this.ActualSystemTime, this.Heave);
        }

        public DistanceObservation GetHeaveDistanceObservation()
        {
            return new DistanceObservation(this.ActualSystemTime, this.Heave);
        }
    }
}
