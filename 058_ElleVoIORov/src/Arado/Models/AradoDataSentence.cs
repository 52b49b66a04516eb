/*
 * Turns one already-split Arado message into typed measurements, passing the system time on to the
 * base DataSentence. The constructor reads fields by position, using MessageFields values as
 * indexes, and parses each one with one of four helpers that apply an optional scale factor and a
 * unit. Some units are fixed, while others come from the AradoConfig passed in, so the same text
 * gives different quantities under different configs. A field that is empty or not a number
 * becomes that quantity's Invalid value instead of failing the message, but a message with fewer
 * than 13 fields is rejected outright.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.Globalization;
using ElleVo.IO.Rov.Arado.ViewModels;

namespace ElleVo.IO.Rov.Arado.Models
{
    internal class AradoDataSentence : DataSentence
    {
        /// <summary>
        /// Positions of each value in the fields array, numbered 0 to 12 in declaration order;
        /// ExpectedLength is therefore 13, the field count the constructor requires.
        /// </summary>
        public enum MessageFields
        {
            TowCableCount,
            TowTensionAtPlow,
            UmbilicalCableCount,
            UmbilicalCableTension,
            PlowSpeed,
            PlowTravelHigh,
            PlowTravelLow,
            BurialDepth,
            Roll,
            Pitch,
            AsLaidTension,
            PlowDepth,
            PlowHeading,
            ExpectedLength
        }
        public AradoDataSentence(TimeSpan systemTime, string[] fields, AradoConfig config) : 
            base(systemTime)
        {
            // Thirteen fields cover indexes 0 to 12 and any extra fields are ignored; a null array
            // or a null field throws NullReferenceException instead of ArgumentException.
            if (fields.Length < 13) throw new ArgumentException("Message too short");
            TowCableCount = ParseLength(fields[(int)MessageFields.TowCableCount], LengthUnit.Foot);
            // The raw number is scaled by 0.01 before the configured unit is applied, so "1250"
            // with TowTensionUnit set to pounds gives 12.5 lb.
            TowTensionAtPlow = ParseForce(fields[(int)MessageFields.TowTensionAtPlow], config.TowTensionUnit, 0.01);
            UmbilicalCableCount = ParseLength(fields[(int)MessageFields.UmbilicalCableCount], LengthUnit.Foot);
            UmbilicalTension = ParseForce(fields[(int)MessageFields.UmbilicalCableTension], config.UmbilicalTensionUnit, 0.01);
            PlowSpeed = ParseSpeed(fields[(int)MessageFields.PlowSpeed], config.PlowSpeedUnit);
            // The two travel fields use different fixed units, metres here and feet for
            // PlowTravelLow, whatever the config says.
            PlowTravelHigh = ParseLength(fields[(int)MessageFields.PlowTravelHigh], LengthUnit.Metre);
            PlowTravelLow = ParseLength(fields[(int)MessageFields.PlowTravelLow], LengthUnit.Foot);

            // Burial depth, roll, pitch and heading use fixed units; only the three tensions,
            // speed and plow depth follow the config.
            BurialDepth = ParseLength(fields[(int)MessageFields.BurialDepth], LengthUnit.Inch);
            PlowRoll = ParseAngle(fields[(int)MessageFields.Roll], AngleUnit.Degree);
            PlowPitch = ParseAngle(fields[(int)MessageFields.Pitch], AngleUnit.Degree);

            // Unlike the other two tensions, as-laid tension is taken unscaled.
            AsLaidTension = ParseForce(fields[(int)MessageFields.AsLaidTension], config.AsLaidTensionUnit);
            // Scaled by 0.1, so "453" with the default foot unit gives 45.3 ft.
            PlowDepth = ParseLength(fields[(int)MessageFields.PlowDepth], config.PlowDepthUnit, 0.1);
            PlowHeading = ParseAngle(fields[(int)MessageFields.PlowHeading], AngleUnit.Degree);
        }

        public override DataSentenceViewModel ViewModel
        {
            // A new view model is built on each read, so callers get separate instances.
            get { return new AradoSentenceViewModel(this); }
        }

        /// <summary>
        /// An empty or non-numeric field gives Length.Invalid instead of throwing, so a single bad
        /// field does not drop the whole message. Parsing uses the invariant culture.
        /// </summary>
        internal static Length ParseLength(string value, LengthUnit unit, double scaleFactor = 1)
        {
            return value.Length > 0 && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double iValue) ? Length.FromUnit(iValue * scaleFactor, unit) : Length.Invalid;
        }
        /// <summary>
        /// Same rule as ParseLength. NumberStyles.Float accepts a sign, a decimal point, an
        /// exponent and surrounding whitespace but no thousands separator, so "1,250" gives
        /// Force.Invalid.
        /// </summary>
        internal static Force ParseForce(string value, ForceUnit unit, double scaleFactor = 1)
        {
            return value.Length > 0 && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double iValue) ? Force.FromUnit(iValue * scaleFactor, unit) : Force.Invalid;
        }
        internal static Angle ParseAngle(string value, AngleUnit unit, double scaleFactor = 1)
        {
            return value.Length > 0 && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double iValue) ? Angle.FromUnit(iValue * scaleFactor, unit) : Angle.Invalid;
        }
        internal static Speed ParseSpeed(string value, SpeedUnit unit, double scaleFactor = 1)
        {
            return value.Length > 0 && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double iValue) ? Speed.FromUnit(iValue * scaleFactor, unit) : Speed.Invalid;
        }
        /// <summary>
        /// Only the constructor sets these properties, so each sentence keeps the values it was
        /// parsed with.
        /// </summary>
        public Length TowCableCount { get; private set; }
        public Force TowTensionAtPlow { get; private set; }
        public Length UmbilicalCableCount { get; private set; }
        public Force UmbilicalTension { get; private set; }
        public Speed PlowSpeed { get; private set; }
        public Length PlowTravelHigh { get; private set; }
        public Length PlowTravelLow { get; private set; }
        public Length BurialDepth { get; private set; }
        public Angle PlowRoll { get; private set; }
        public Angle PlowPitch { get; private set; }
        public Force AsLaidTension { get; private set; }
        public Length PlowDepth { get; private set; }
        public Angle PlowHeading { get; private set; }
    }
}
