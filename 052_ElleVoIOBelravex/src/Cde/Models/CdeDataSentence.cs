/*
 * Parses one split CDE sentence into typed readings for two cable engines: a PLC time count, then
 * a count, a tension and a mode flag for each engine. The constructor does all the parsing at
 * once, so a sentence with too few fields or an unknown flag throws before the object exists.
 * Unparseable numbers become invalid or zero values, which callers must test. The sentence
 * supplies its own view model by creating a new CdeViewModel on each read.
 */
using System;
using System.Data;
using System.Globalization;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.IO.Belravex.Cde.ViewModels;

namespace ElleVo.IO.Belravex.Cde.Models
{
    internal class CdeDataSentence : DataSentence
    {
        #region Message Definitions

        /// <summary>
        /// Index of each field in the split array; ExpectedLength is 8, so the array needs at least
        /// the eight entries from Header through Flag2.
        /// </summary>
        public enum MessageFields
        {
            Header,
            TimeCount,
            Count1,
            Tension1,
            Flag1,
            Count2,
            Tension2,
            Flag2,
            ExpectedLength
        }

        public enum EngineMode
        {
            Automatic,
            Manual,
            RequestMade
        }

        #endregion

        #region Constructor

        public CdeDataSentence(TimeSpan systemTime, string[] fields) : base(systemTime)
        {
            ExtractFields(fields);
        }

        #endregion

        #region Fields

        private void ExtractFields(string[] fields)
        {
            // reject sentences that don't have all the fields
            if (fields.Length < (int)MessageFields.ExpectedLength)
            {
                throw new DataException("Unexpected message");
            }

            PlcTimeStamp = ParseTimeSpan(fields[(int)MessageFields.TimeCount]);

            // get the first count and tension
            Counter1 = ParseLength(fields[(int)MessageFields.Count1]);
            Tension1 = ParseForce(fields[(int)MessageFields.Tension1]);
            EngineMode1 = GetEngineMode(fields[(int)MessageFields.Flag1]);

            // get the second count and tension
            Counter2 = ParseLength(fields[(int)MessageFields.Count2]);
            Tension2 = ParseForce(fields[(int)MessageFields.Tension2]);
            EngineMode2 = GetEngineMode(fields[(int)MessageFields.Flag2]);
        }

        /// <summary>
        /// The count is read as tens of milliseconds, so "150" gives 1500 ms, or 1.5 s. Empty or
        /// non-integer text gives TimeSpan.Zero rather than an error.
        /// </summary>
        private TimeSpan ParseTimeSpan(string value)
        {
            int ticks;
            if (value.Length > 0 && int.TryParse(value, out ticks))
            {
                return TimeSpan.FromMilliseconds(ticks * 10);
            }

            return TimeSpan.Zero;
        }

        /// <summary>
        /// For example, "250" is read as 250 cm and returned as 2.5 m. Empty or unparseable text
        /// returns Length.Invalid, which the decoder checks before it publishes.
        /// </summary>
        private Length ParseLength(string value)
        {
            // the count is received in centimetres
            double metres;
            // Parsing uses the invariant culture, so "12.5" reads the same whatever the
            // system's decimal separator.
            if (value.Length > 0 && double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out metres))
            {
                return Length.FromCentimetres(metres).ToMeters();
            }

            return Length.Invalid;
        }

        private Speed ParseSpeed(string value)
        {
            double metersPerSecond;
            if (value.Length > 0 && double.TryParse(value, out metersPerSecond))
            {
                return Speed.FromMetersPerSecond(metersPerSecond);
            }

            return Speed.Invalid;
        }

        /// <summary>
        /// The field is multiplied by 100, read as newtons and returned in kilonewtons, so "12"
        /// gives 1200 N, or 1.2 kN. Empty or unparseable text returns Force.Invalid.
        /// </summary>
        private Force ParseForce(string value)
        {
            // doco says output is N but is actually in units of 100 N
            double kiloNewtons;
            if (value.Length > 0 && double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out kiloNewtons))
            {
                return Force.FromNewton(kiloNewtons * 100).ToKiloNewton();
            }

            return Force.Invalid;
        }

        /// <summary>
        /// Only the exact letters A, M and D are accepted. Anything else, including a lowercase
        /// letter or an empty string, throws, and this aborts construction of the whole sentence.
        /// </summary>
        public static EngineMode GetEngineMode(string value)
        {
            switch (value)
            {
                case "A":
                    return EngineMode.Automatic;
                case "M":
                    return EngineMode.Manual;
                case "D":
                    return EngineMode.RequestMade;
                default:
                    throw new ArgumentException("Invalid Engine Mode");
            }
        }

        public TimeSpan PlcTimeStamp { get; private set; }

        public Length Counter1 { get; private set; }

        public Speed Speed1 { get; private set; }

        public Force Tension1 { get; private set; }

        public EngineMode EngineMode1 { get; private set; }

        public Length Counter2 { get; private set; }

        public Speed Speed2 { get; private set; }

        public Force Tension2 { get; private set; }

        public EngineMode EngineMode2 { get; private set; }

        #endregion

        #region Overridable Methods

        public override DataSentenceViewModel ViewModel => new CdeViewModel(this);

        #endregion
    }
}
