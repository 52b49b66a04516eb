/*
 * Parses a ":SA" sentence into pitch, roll and heading in degrees, read in that order from fields
 * 1 to 3. Any field count other than four leaves all three angles at their defaults without
 * throwing. ToObservations always returns a heading observation and a pitch/roll observation,
 * built from whatever the angles hold.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    [DataSentenceDescriptor(":SA")]
    [ObservationTypes(ObservationType.Heading | ObservationType.PitchRoll)]
    public class SADataSentence : TrdiPD6Sentence
    {
        public SADataSentence(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            // Exactly four entries are required; with any other count nothing is parsed, and bad
            // numbers in a four-entry array still throw.
            if (split.Count() == 4)
            {
                Pitch = Angle.FromDegrees(Double.Parse(split[1], CultureInfo.InvariantCulture));
                Roll = Angle.FromDegrees(Double.Parse(split[2], CultureInfo.InvariantCulture));
                Heading = Angle.FromDegrees(Double.Parse(split[3], CultureInfo.InvariantCulture));
            }
            
        }
        public override DataSentenceViewModel ViewModel => new SADataSentenceViewModel(this);

        public Angle Pitch { get; set; }

        public Angle Roll { get; set; }

        public Angle Heading { get; set; }


        public override List<Observation> ToObservations()
        {
            return new List<Observation>
            {
                new HeadingObservation(ActualSystemTime, Heading),
                new PitchRollObservation(ActualSystemTime, Pitch, Roll)
            };
        }
    }
}
