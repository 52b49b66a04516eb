/*
 * Decodes a fixed-width ASCII record into a UTC time, roll, pitch and heading angles, a heading
 * variance and a one-character status code, all parsed once in the constructor. The properties
 * expose these values, and Status turns the code into readable text. ToObservations turns the
 * values into observations for the navigation filter. Fields that cannot be parsed fall back to
 * zero rather than failing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.IO.LodestarInput.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.LodestarInput.DataSentences
{
    [ObservationTypes(ObservationType.Heading)]
    public class Son2DataSentence : LodestarDataSentence
    {
        /// <summary>
        /// The record must hold at least 36 characters, because every field is cut at a fixed
        /// offset and Substring or the indexer throws on shorter input; character 0 is skipped.
        /// </summary>
        public Son2DataSentence(TimeSpan systemTime, Byte[] data) : base(systemTime)
        {
            Data = data;
            string s = Encoding.ASCII.GetString(Data, 0, Data.Length);

            //Break up into smaller substrings like tokenizing/parsing
            string temp = s.Substring(1, 9);
            // Characters 1 to 9 carry the time, and a time that cannot be parsed becomes zero.
            TimeSpan? val = temp.ParseHHMMSSStringToTimeSpan();
            MessageUtcTime = val == null ? TimeSpan.Zero : (TimeSpan)val;

            temp = s.Substring(10, 7);
            // Each angle field is seven characters in thousandths of a degree, which GetValue
            // scales to degrees.
            Roll = new Angle(GetValue(temp), AngleUnit.Degrees);

            temp = s.Substring(17, 7);
            Pitch = new Angle(GetValue(temp), AngleUnit.Degrees);

            temp = s.Substring(24, 7);
            Heading = new Angle(GetValue(temp), AngleUnit.Degrees);

            // Reads three characters from offset 32, and a non-numeric field gives a variance of
            // zero.
            temp = s.Substring(32, 3);
            double headingVar;
            if (Double.TryParse(temp, out headingVar))
            {
                HeadingVariance = headingVar;
            }
            else
                HeadingVariance = 0.0;

            // Keeps the raw code, which Status decodes on each read.
            status = s[35];
        }
    
        private char status;

        public TimeSpan MessageUtcTime { get; protected set; }

        public Angle Pitch { get; set; }

        public Angle Roll { get; set; }

        public Angle Heading { get; set; }

        public double HeadingVariance { get; set; }

        public string Status
        {
            get
            {
                // Lower case means the gyro is not settled and upper case means it is settled; 'u'
                // and any unknown character map to no data with an unsettled gyro.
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
                    case 'U' :
                        return "No data, gyro settled";
                    case 'u' :
                    default:
                        return "No data, gyro not settled";
                }
            }
        }

        public override DataSentenceViewModel ViewModel
        {
            get { return new Son2DataSentenceViewModel(this); }
        }

        /// <summary>Type specific equals that returns a value indicating whether this instance is equal to a specified object.</summary>
        public override bool Equals(DataSentence other)
        {
            // Any two sentences of the same runtime type compare equal, whatever their field
            // values.
            return GetType().Equals(other.GetType());
        }

        /// <summary>
        /// Returns the field in degrees, so "0012345" gives 12.345; blank, non-numeric or zero text
        /// gives 0.
        /// </summary>
        private double GetValue(string valueString)
        {
            if (string.IsNullOrWhiteSpace(valueString))
                return 0;
            valueString = valueString.Trim();
            double result;
            // make sure there's not a possibility that the value is non-numeric, empty, or 0
            if (Double.TryParse(valueString, out result) && result != 0)
            {
                result /= 1000;
                return result;
            }
            return 0;
        }

        /// <summary>
        /// Converts this sentence into its observation equivalent for the navigation filter.
        /// </summary>
        public override List<Observation> ToObservations()
        {
            var result = new List<Observation>();

            // Pitch and roll go out together as one observation, so both must be valid.
            if (Pitch.IsValid)
            {
                if (Roll.IsValid)
                {
                    result.Add(new PitchRollObservation(ActualSystemTime, Pitch, Roll));
                }
            }

            if (Heading.IsValid)
            {
                var observation = new HeadingObservation(ActualSystemTime, Heading);
                // The heading variance is used directly as the heading sigma in degrees.
                observation.SigmaHeading = Angle.FromDegrees(HeadingVariance);
                result.Add(observation);
            }

            return result;
        }
    }
}
