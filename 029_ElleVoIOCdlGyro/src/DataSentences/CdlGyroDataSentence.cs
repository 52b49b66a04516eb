using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using ElleVo.Common.Units;
using ElleVo.IO.CdlGyro.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.CdlGyro.DataSentences
{
    /// <summary>
    /// One text message of a CDL gyro: heading, roll and pitch, read according to the sentence type
    /// (and, for MiniTilt, its configuration). A message that yields none of them is not valid.
    /// </summary>
    [DataSentenceDescriptor("CdlGyro")]
    public class CdlGyroDataSentence : DataSentence
    {
        public enum CdlSentenceType
        {
            Unknown,
            CDL1,
            CDL2,
            MiniRLG1,
            MiniRLG2,
            MiniTilt,
            MiniPos3,
            SR1,
            JBlock
        }

        // A value is a letter tag (H heading, R roll, P pitch) followed by a signed number.
        private static readonly Regex TaggedValue = new Regex(@"([HhRrPp])\s*([+-]?\s*\d+(?:\.\d+)?)");

        public CdlGyroDataSentence(TimeSpan systemTime, string sentence, CdlSentenceType sentenceType, CdlGyroConfiguration configuration)
            : base(systemTime)
        {
            SentenceType = sentenceType;
            Heading = Angle.Invalid;
            Roll = Angle.Invalid;
            Pitch = Angle.Invalid;
            SigmaHeading = Angle.Empty;
            SigmaPitch = Angle.Empty;
            SigmaRoll = Angle.Empty;
            if (sentenceType == CdlSentenceType.MiniTilt)
            {
                DecodeMiniTilt(sentence, configuration as MiniTiltConfiguration ?? new MiniTiltConfiguration());
            }
            else
            {
                DecodeTagged(sentence);
            }
        }

        public CdlSentenceType SentenceType { get; }

        public Angle Heading { get; private set; }

        public Angle Roll { get; private set; }

        public Angle Pitch { get; private set; }

        public Angle SigmaHeading { get; set; }

        public Angle SigmaPitch { get; set; }

        public Angle SigmaRoll { get; set; }

        public bool IsValidMessage => Heading.IsValid || (Roll.IsValid && Pitch.IsValid);

        public HeadingObservation HeadingObservation { get; private set; }

        public PitchRollObservation PitchRollObservation { get; private set; }

        public override List<Observation> ToObservations()
        {
            var list = new List<Observation>();
            HeadingObservation = Heading.IsValid ? new HeadingObservation(ActualSystemTime, Heading, SigmaHeading) : null;
            PitchRollObservation = (Roll.IsValid && Pitch.IsValid) ? new PitchRollObservation(ActualSystemTime, Pitch, Roll, SigmaPitch, SigmaRoll) : null;
            if (HeadingObservation != null)
            {
                list.Add(HeadingObservation);
            }
            if (PitchRollObservation != null)
            {
                list.Add(PitchRollObservation);
            }
            return list;
        }

        /// <summary>
        /// The CDL text types tag each value with its letter, in the same way as the SR1 sentence.
        /// </summary>
        private void DecodeTagged(string sentence)
        {
            foreach (Match match in TaggedValue.Matches(sentence))
            {
                var value = Angle.FromDegrees(double.Parse(match.Groups[2].Value.Replace(" ", ""), CultureInfo.InvariantCulture));
                switch (char.ToUpperInvariant(match.Groups[1].Value[0]))
                {
                    case 'H': Heading = value; break;
                    case 'R': Roll = value; break;
                    case 'P': Pitch = value; break;
                }
            }
        }

        /// <summary>
        /// MiniTilt sends roll, pitch and (if configured) heading as signed numbers separated by
        /// spaces or commas; without decimal points the last one or two digits are the fraction.
        /// </summary>
        private void DecodeMiniTilt(string sentence, MiniTiltConfiguration configuration)
        {
            var fields = sentence.Trim().Split(new[] { ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            int expected = configuration.IncludesHeading ? 3 : 2;
            if (fields.Length < expected)
            {
                return;
            }
            double sign = configuration.SwapPolarity ? -1 : 1;
            Roll = Angle.FromDegrees(sign * ParseTilt(fields[0], configuration));
            Pitch = Angle.FromDegrees(sign * ParseTilt(fields[1], configuration));
            if (configuration.IncludesHeading)
            {
                Heading = Angle.FromDegrees(ParseTilt(fields[2], configuration));
            }
        }

        private static double ParseTilt(string field, MiniTiltConfiguration configuration)
        {
            double value = double.Parse(field, NumberStyles.Float, CultureInfo.InvariantCulture);
            if (!configuration.IncludesDecimalPoints)
            {
                value /= configuration.IncludesHundredthsDigit ? 100.0 : 10.0;
            }
            return value;
        }
    }
}
