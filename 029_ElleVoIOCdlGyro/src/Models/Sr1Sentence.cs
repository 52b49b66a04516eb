/*
 * Parses one comma-separated SR1 text line into heading, attitude, rates, pressure, acceleration,
 * temperatures, mode and status; a missing or non-numeric field makes the constructor throw.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using System;
using System.Globalization;

namespace ElleVo.IO.CdlGyro.Models
{
    /// <summary>
    /// Internal to this assembly; CdlGyroDataSentenceStrategy builds it when SentenceType is SR1.
    /// </summary>
    [DataSentenceDescriptor("CdlSr1")]
    class Sr1Sentence : DataSentence
    {
        public Sr1Sentence(TimeSpan systemTime, string message)
            : base(systemTime)
        {
            // Values are parsed with the invariant culture, so a locale whose decimal separator is a
            // comma does not change how the fields are read.
            var fields = message.Split(new char[] { ',' });
            // The first three fields carry a letter prefix that TrimStart removes, so a field such
            // as H123.4 reads as 123.4 degrees; the line needs at least 18 fields or an index
            // throws.
            Heading = Angle.FromDegrees(double.Parse(fields[0].TrimStart(new char[] { 'H' }), CultureInfo.InvariantCulture));
            Roll = Angle.FromDegrees(double.Parse(fields[1].TrimStart(new char[] { 'R' }), CultureInfo.InvariantCulture));
            Pitch = Angle.FromDegrees(double.Parse(fields[2].TrimStart(new char[] { 'P' }), CultureInfo.InvariantCulture));
            // Rate, acceleration and temperature fields drop a two-character prefix with
            // Substring(2); rates are taken as radians per second.
            AngularVelocityHdg = AngularVelocity.FromRadiansPerSecond(double.Parse(fields[3].Substring(2), CultureInfo.InvariantCulture));
            AngularVelocityRoll = AngularVelocity.FromRadiansPerSecond(double.Parse(fields[4].Substring(2), CultureInfo.InvariantCulture));
            AngularVelocityPitch = AngularVelocity.FromRadiansPerSecond(double.Parse(fields[5].Substring(2), CultureInfo.InvariantCulture));
            // Acceleration comes from fields 7 to 9, after pressure in field 6; fields 10 to 12
            // are not read.
            AccelerationX = LinearAcceleration.FromMetresPerSecond2(double.Parse(fields[7].Substring(2), CultureInfo.InvariantCulture));
            AccelerationY = LinearAcceleration.FromMetresPerSecond2(double.Parse(fields[8].Substring(2), CultureInfo.InvariantCulture));
            AccelerationZ = LinearAcceleration.FromMetresPerSecond2(double.Parse(fields[9].Substring(2), CultureInfo.InvariantCulture));
            // The pressure field has a one-character prefix and is read as decibars.
            Pressure = Pressure.FromDecibars(double.Parse(fields[6].Substring(1), CultureInfo.InvariantCulture));
            XTemp = Temperature.FromCelcius(double.Parse(fields[13].Substring(2), CultureInfo.InvariantCulture));
            YTemp = Temperature.FromCelcius(double.Parse(fields[14].Substring(2), CultureInfo.InvariantCulture));
            ZTemp = Temperature.FromCelcius(double.Parse(fields[15].Substring(2), CultureInfo.InvariantCulture));
            // Mode and status are kept as raw text, with no prefix removed; the strategy publishes
            // Status as a string observation.
            Mode = fields[16];
            Status = fields[17];
        }

        public Angle Heading { get; set; }

        public Angle Pitch { get; set; }

        public Angle Roll { get; set; }

        public AngularVelocity AngularVelocityHdg { get; set; }

        public AngularVelocity AngularVelocityRoll { get; set; }

        public AngularVelocity AngularVelocityPitch { get; set; }

        public LinearAcceleration AccelerationX { get; set; }

        public LinearAcceleration AccelerationY { get; set; }

        public LinearAcceleration AccelerationZ { get; set; }

        public Pressure Pressure { get; set; }

        public Temperature XTemp { get; set; }

        public Temperature YTemp { get; set; }

        public Temperature ZTemp { get; set; }

        public string Mode { get; set; }

        public string Status { get; set; }
    }
}
