/*
 * Decodes an MWD wind sentence into a wind angle from the true direction field and a wind speed
 * from the knots field. Magnetic direction and metres-per-second speed are not read, and Decode
 * does not set IsValid. A bad header or an unparsable required number throws from the split
 * constructor.
 */
namespace ElleVo.NavViewCore.Observations.DataSentences
{
    using System;
    using System.Linq;
    using ElleVo.Common.Units;
    using System.Globalization;
    using ElleVo.Geodetics;
    using ElleVo.NavViewCore.Observations.ViewModels;

    public class NmeaMwd : NmeaSentence
    {
        public NmeaMwd(TimeSpan systemTime)
          : base(systemTime)
        {
        }

        public NmeaMwd(TimeSpan systemTime, string[] split)
          : this(systemTime)
        {
            this.Decode(split);
        }

        public Angle WindAngle { get; set; }

        public Speed WindSpeed { get; set; }

        public bool IsValid { get; set; }

        public override DataSentenceViewModel ViewModel => new NmeaMwdViewModel(this);

        private enum Field
        {
            Type = 0,

            WindDirectionTrue = 1,
            TrueIndicator = 2,

            WindDirectionMagnetic = 3,
            MagneticIndicator = 4,

            WindSpeedKnots = 5,
            KnotsIndicator = 6,

            WindWpeedMetresPerSecond = 7,
            MsIndicator = 8,

            ExpectedLength = 9,
        }

        private void Decode(string[] split)
        {
            if (split.Length < (int)Field.MsIndicator)
            {
                throw new ArgumentOutOfRangeException($"{nameof(split)} must have at least {(int)Field.ExpectedLength + 1} parts - split is {split.Length}");
            }

            if (!split[0].EndsWith("MWD"))
            {
                throw new ArgumentException("invalid header");
            }

            // Field 1 is the true wind direction (Field.WindDirectionTrue).
            this.WindAngle = new Angle(double.Parse(split[1], NumberStyles.Any, CultureInfo.InvariantCulture));

            // Field 5 is the speed in knots, converted through Speed.FromKnots.
            double windSpeed = double.Parse(split[(int)Field.WindSpeedKnots], NumberStyles.Any, CultureInfo.InvariantCulture);

            this.WindSpeed = Speed.FromKnots(windSpeed);
        }

        /// <summary>
        /// Only the header's ending is checked, so any talker prefix matches.
        /// </summary>
        public static bool ThisIsMe(string header)
        {
            return header.EndsWith("MWD");
        }
    }
}
