/*
 * Decodes a comma-split sentence whose header ends in "CYDARIX" into a wind angle, a wind
 * reference, a wind speed and a validity flag. Decoding happens only in the split constructor. It
 * throws on a bad header or an unparsable number rather than returning a status. A new view model
 * is built from the object on each ViewModel read.
 */
namespace ElleVo.NavViewCore.Observations.DataSentences
{
    using System;
    using System.Linq;
    using ElleVo.Common.Units;
    using System.Globalization;
    using ElleVo.Geodetics;
    using ElleVo.NavViewCore.Observations.ViewModels;

    public class NmeaCydarix : NmeaSentence
    {
        public NmeaCydarix(TimeSpan systemTime)
          : base(systemTime)
        {
        }

        public NmeaCydarix(TimeSpan systemTime, string[] split)
          : this(systemTime)
        {
            this.Decode(split);
        }

        public Angle WindAngle
        {
            get;
            set;
        }

        public Speed WindSpeed
        {
            get;
            set;
        }

        public WindReference Reference
        {
            get;
            set;
        }

        public bool IsValid
        {
            get;
            set;
        }

        public override DataSentenceViewModel ViewModel => new NmeaCydarixViewModel(this);

        private enum Field
        {
            Type = 0,
            WindDirection = 1,
            Reference = 2,
            WindSpeed = 3,
            WindSpeedUnit = 4, 
            Status = 5,

            ExpectedLength = 6,
        }

        private void Decode(string[] split)
        {
            if (split.Length < (int)Field.Status)
            {
                throw new ArgumentOutOfRangeException($"{nameof(split)} must have at least {(int)Field.ExpectedLength + 1} parts - split is {split.Length}");
            }

            if (!split[0].EndsWith("CYDARIX"))
            {
                throw new ArgumentException("invalid header");
            }

            // NumberStyles.Any with the invariant culture accepts a sign, an exponent and a '.'
            // decimal point whatever the machine's locale.
            this.WindAngle = new Angle(double.Parse(split[1], NumberStyles.Any, CultureInfo.InvariantCulture));
            // "R" maps to enum value 0; any other text, including an empty field, maps to 1. The
            // cast relies on WindReference's numeric values.
            this.Reference = (WindReference)(split[2] == "R" ? 0 : 1);

            double windSpeed = double.Parse(split[3], NumberStyles.Any, CultureInfo.InvariantCulture);

            // Field 4 is the unit letter. An empty or unrecognised unit leaves WindSpeed at its
            // default, and no error is raised.
            switch (split[4])
            {
                case "K":
                    this.WindSpeed = Speed.FromKilometersPerHour(windSpeed);
                    break;
                case "M":
                    this.WindSpeed = Speed.FromMetersPerSecond(windSpeed);
                    break;
                case "N":
                    this.WindSpeed = Speed.FromKnots(windSpeed);
                    break;
                case "S":
                    this.WindSpeed = Speed.FromStatuteMilesPerHour(windSpeed);
                    break;
            }

            // Only an exact "A" marks the sentence valid; an empty or other status gives false.
            this.IsValid = split[(int)Field.Status] == "A";
        }
    }
}
