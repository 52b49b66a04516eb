using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.IO.Belravex.Lce.ViewModels;
using System;
using System.Data;
using System.Globalization;

namespace ElleVo.IO.Belravex.Lce.Models
{
    class LceDataSentence : DataSentence
    {
        /// <summary>
        /// These are field positions after LceDecodeStrategy splits a message on ',' and '*'.
        /// </summary>
        public enum MessageFields
        {
            Header = 0,
            Count = 1,
            Speed = 2,
            Tension = 3,
            ExpectedLength = 4
        }

        public LceDataSentence(TimeSpan systemTime, string[] fields)
            : base(systemTime)
        {
            ExtractFields(fields);
        }

        private void ExtractFields(string[] fields)
        {
            // Indices 1 to 3 are read, so at least four fields are needed. "HDR1,10.5,0.3" has
            // three and throws DataException, which leaves Decode and is recorded by the device.
            if (fields.Length < 4) throw new DataException("Unexpected message");

            Counter = ParseLength(fields[(int)MessageFields.Count]);
            Speed = ParseSpeed(fields[(int)MessageFields.Speed]);
            Tension = ParseForce(fields[(int)MessageFields.Tension]);
        }

        /// <summary>
        /// An empty or unparseable counter yields Length.Invalid, which the decoder skips. A valid
        /// value is taken as metres.
        /// </summary>
        private Length ParseLength(string value)
        {
            // Parsing uses the invariant culture, so "12.5" reads the same whatever the
            // system's decimal separator.
            if ((value.Length > 0) && double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double length))
                return Length.FromMetres(length);

            return Length.Invalid;
        }

        private Speed ParseSpeed(string value)
        {
            // The speed text is read as metres per second and gives Speed.Invalid when it is empty
            // or won't parse.
            if ((value.Length > 0) && double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double speed))
                return Speed.FromMetersPerSecond(speed);

            return Speed.Invalid;
        }

        private Force ParseForce(string value)
        {
            // The tension text is read as kilonewtons: "2.5" becomes 2.5 kN. It gives
            // Force.Invalid when it is empty or won't parse.
            if ((value.Length > 0) && double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double force))
                return Force.FromKiloNewton(force);

            return Force.Invalid;
        }

        /// <summary>
        /// This is recomputed from UtcTimeOfDay on each read.
        /// </summary>
        public DateTime MessageUtc => TimeController.UtcDateTimeFromUtcTimeOfDay(UtcTimeOfDay);

        public TimeSpan UtcTimeOfDay { get; private set; }

        public Length Counter { get; private set; }

        public Speed Speed { get; private set; }

        public Force Tension { get; private set; }

        /// <summary>
        /// Each read creates a new LceViewModel.
        /// </summary>
        public override DataSentenceViewModel ViewModel => new LceViewModel(this);
    }
}
