/*
 * Decodes a sound-speed sentence whose header ends in PSONSS into a depth in metres and a speed;
 * Format writes the same sentence with a checksum.
 */
using System;
using System.Globalization;
using ElleVo.Common.Time;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public class PsonSs : DataSentence
    {
        public PsonSs(TimeSpan sysTime, byte[] buffer, int offset, int count)
            : base(sysTime)
        {
            SystemTime = sysTime;
            // Splitting on ',' and '*' puts the checksum in field 4, so a well-formed sentence
            // gives exactly the five fields that Decode requires.
            Decode(System.Text.Encoding.UTF8.GetString(buffer, offset, count).Split(',', '*'));
        }

        public PsonSs(TimeSpan sysTime, string[] fields)
            : base(sysTime)
        {
        }

        private void Decode(string[] fields)
        {
            if (fields.Length < 5)
                throw new ArgumentOutOfRangeException();

            if (!fields[0].EndsWith("PSONSS"))
                throw new ArgumentException();

            // Field 3 "M" means metres per second; any other unit letter, even an empty one, is
            // read as feet per minute.
            var soundSpeedUnit = fields[3] == "M" ? SpeedUnit.MetresPerSecond : SpeedUnit.FeetPerMinute;

            Depth = Length.FromMetres(double.Parse(fields[1], CultureInfo.InvariantCulture));
            Speed = new Speed(double.Parse(fields[2], CultureInfo.InvariantCulture), soundSpeedUnit);
        }

        public Length Depth { get; set; }

        public Speed Speed { get; set; }

        public static string Format(Speed speed, Length? depth = null)
        {
            // A missing depth is written as "0.0". Speed is always converted to metres per second,
            // so the unit field is always M.
            var s1 = depth.HasValue ? depth.Value.Metres.ToString("0.0") : "0.0";
            var msg = new System.Text.StringBuilder(string.Format("$PSONSS,{0},{1:0.0},M*", s1,
                speed.MetresPerSecond));
            msg.AppendLine(NmeaSentence.GetChecksum(msg.ToString()));
            return msg.ToString();
        }
    }
}
