using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using System;

namespace ElleVo.IO.CdlGyro.Models
{
    /// <summary>
    /// SR1 text sentence with at least 18 comma-separated fields, each carrying a prefix in front
    /// of its value. Any missing field or bad number throws, which Decode reports as false.
    /// </summary>
    [DataSentenceDescriptor("CdlSr1")]
    class Sr1Sentence : DataSentence
    {
        public Sr1Sentence(TimeSpan systemTime, string message)
            : base(systemTime)
        {
            // double.Parse uses the current culture, so a locale whose decimal separator is a
            // comma will misread the fields.
            var fields = message.Split(new char[] { ',' });
            // Heading, roll and pitch drop their letter prefix. Rates and accelerations drop two
            // characters, and pressure drops one.
            Heading = Angle.FromDegrees(double.Parse(fields[0].TrimStart(new char[] { 'H' })));
            Roll = Angle.FromDegrees(double.Parse(fields[1].TrimStart(new char[] { 'R' })));
            Pitch = Angle.FromDegrees(double.Parse(fields[2].TrimStart(new char[] { 'P' })));
            // The sentence order is heading, roll, pitch rate. Acceleration comes at indices 7 to
            // 9, after pressure at index 6.
            AngularVelocityHdg = AngularVelocity.FromRadiansPerSecond(double.Parse(fields[3].Substring(2)));
            AngularVelocityRoll = AngularVelocity.FromRadiansPerSecond(double.Parse(fields[4].Substring(2)));
            AngularVelocityPitch = AngularVelocity.FromRadiansPerSecond(double.Parse(fields[5].Substring(2)));
            AccelerationX = LinearAcceleration.FromMetresPerSecond2(double.Parse(fields[7].Substring(2)));
            AccelerationY = LinearAcceleration.FromMetresPerSecond2(double.Parse(fields[8].Substring(2)));
            AccelerationZ = LinearAcceleration.FromMetresPerSecond2(double.Parse(fields[9].Substring(2)));
            Pressure = Pressure.FromDecibars(double.Parse(fields[6].Substring(1)));
            // Fields 10 to 12 are skipped.
            XTemp = Temperature.FromCelcius(double.Parse(fields[13].Substring(2)));
            YTemp = Temperature.FromCelcius(double.Parse(fields[14].Substring(2)));
            ZTemp = Temperature.FromCelcius(double.Parse(fields[15].Substring(2)));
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
