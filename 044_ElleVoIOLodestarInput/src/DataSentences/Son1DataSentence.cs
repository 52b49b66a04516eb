/*
 * Parses a fixed-width ASCII motion message into surge, sway, heave, roll, pitch and heading plus
 * a one-character status, then turns the valid readings into observations. The constructor cuts
 * six seven-character fields at fixed offsets and scales each parsed number by one thousandth. It
 * stores the linear values in metres and the angles in degrees. ToObservations emits surge/sway
 * and pitch/roll as pairs only when both halves are valid, and heave and heading as separate
 * observations.
 */
namespace ElleVo.IO.LodestarInput.DataSentences
{
    using System;
    using System.Collections.Generic;
    using ElleVo.Common.Units;
    using ElleVo.NavViewCore.Observations;
    using ElleVo.NavViewCore.Observations.ViewModels;
    using ViewModels;

    [ObservationTypesAttribute(ObservationType.Motion | ObservationType.Attitude | ObservationType.PositionGyro)]
    public class Son1DataSentence : LodestarDataSentence
    {
        /// <summary>
        /// Raw status character read from offset 43; Status maps it to text.
        /// </summary>
        private char status;

        public Son1DataSentence(TimeSpan systemTime, byte[] data) : base(systemTime)
        {
            Data = data;

			// Data must hold at least 44 bytes, since the last read is offset 43; the factories
			// copy 46.
			var datastring = System.Text.Encoding.ASCII.GetString(this.Data, 0, this.Data.Length);

            // Layout: offset 0 is skipped, then sway, surge, heave, roll, pitch and heading start
            // at offsets 1, 8, 15, 22, 29 and 36, each seven characters wide.
            var position = datastring.Substring(1, 7);
            Sway = new Length(GetValue(position), LengthUnit.Metre);

            position = datastring.Substring(8, 7);
            Surge = new Length(GetValue(position), LengthUnit.Metre);

            position = datastring.Substring(15, 7);
            Heave = new Length(GetValue(position), LengthUnit.Metre);

            position = datastring.Substring(22, 7);
            Roll = new Angle(GetValue(position), AngleUnit.Degrees);

            position = datastring.Substring(29, 7);
            Pitch = new Angle(GetValue(position), AngleUnit.Degrees);

            position = datastring.Substring(36, 7);
            Heading = new Angle(GetValue(position), AngleUnit.Degrees);

            status = datastring[43];
        }

        public Length Surge { get; set; }
        public Length Sway { get; set; }
        public Length Heave { get; set; }
        public Angle Pitch { get; set; }
        public Angle Roll { get; set; }
        public Angle Heading { get; set; }

        public string Status
        {
            get
            {
                // Letter case carries gyro settling: lower case means not settled, upper case
                // means settled, and any character not listed falls to the default text.
                switch (status)
                {
                    case 'a': 
                        return "GGA and VTG, gyro not settled";
                    case 'A':
                        return "GGA and VTG, gyro settled";
                    case 'v': 
                        return "VTG only, gyro not settled";
                    case 'V': 
                        return "VTG only, gyro settled";
                    case 'g': 
                        return "GGA only, gyro not settled";
                    case 'G': 
                        return "GGA only, gyro settled";
                    case 'U': 
                        return "No data, gyro settled";
                    default: 
                        return "No data, gyro not settled";
                }
            }
        }

        public override DataSentenceViewModel ViewModel
        {
            get { return new Son1DataSentenceViewModel(this); }
        }

        public override bool Equals(DataSentence other)
        {
            // Equality here depends only on runtime type, so any two Son1 sentences compare equal
            // whatever their Id.
            return (GetType().Equals(other.GetType()));
        }

        /// <summary>
        /// Example: "  12345" trims to "12345" and yields 12.345; blank, unparseable or zero text
        /// yields 0.
        /// </summary>
        double GetValue(string valueString)
        {
            if (string.IsNullOrWhiteSpace(valueString))
            {
                return 0;
            }

            valueString = valueString.Trim();
            if (double.TryParse(valueString, out double positionValue))
            {
                if (positionValue != 0)
                {
                    return positionValue / 1000;
                }
            }

            return 0;
        }

        public override List<Observation> ToObservations()
        {
            var observations = new List<Observation>();

            // Surge and sway go out as one observation, so if either is invalid neither is
            // reported; pitch and roll below follow the same rule.
            if (Surge.IsValid)
            {
                if (Sway.IsValid)
                {
                    observations.Add(new SurgeSwayObservation(ActualSystemTime, Surge, Sway));
                }
            }

            if (Heave.IsValid)
            {
                observations.Add(new HeaveObservation(ActualSystemTime, Heave));
            }

            if (Pitch.IsValid)
            {
                if (Roll.IsValid)
                {
                    observations.Add(new PitchRollObservation(ActualSystemTime, Pitch, Roll));
                }
            }

            if (Heading.IsValid)
            {
                observations.Add(new HeadingObservation(ActualSystemTime, Heading));
            }

            return observations;
        }
    }
}
