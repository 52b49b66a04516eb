using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    [DataSentenceDescriptor(":TS")]
    [ObservationTypes(ObservationType.Elevation | ObservationType.Speed | ObservationType.Temperature)]
    public class TSDataSentence : TrdiPD6Sentence
    {
        /// <summary>
        /// Parses a seven-entry sentence: salinity at index 2, temperature in Celsius at 3,
        /// transducer depth at 4, sound velocity in m/s at 5, and the built-in test text at 6.
        /// Field 1 is not read and TSDateTime is never set. Any other count leaves every property
        /// at its default. ToObservations returns only the temperature and sound-velocity
        /// observations.
        /// </summary>
        public TSDataSentence(TimeSpan systemTime, string[] fields) : base(systemTime)
        {
            if (fields.Count() == 7)
            {
                SalinityPPT = Double.Parse(fields[2], CultureInfo.InvariantCulture);
                Temperature = Temperature.FromCelcius(Double.Parse(fields[3], CultureInfo.InvariantCulture));
                // The depth is stored through Inverse.
                DepthOfTransducer = Length.FromMetres(double.Parse(fields[4], CultureInfo.InvariantCulture)).Inverse();
                SoundVelocity = Speed.FromMetersPerSecond(Double.Parse(fields[5], CultureInfo.InvariantCulture));
                BuiltInTest = fields[6];
            }
        }

        public override DataSentenceViewModel ViewModel => new TSDataSentenceViewModel(this);

        public DateTime TSDateTime { get; set; }

        public double SalinityPPT { get; set; }

        public Temperature Temperature { get; set; }

        public Length DepthOfTransducer { get; set; }

        public Speed SoundVelocity { get; set; }

        public string BuiltInTest { get; set; }

        public override List<Observation> ToObservations()
        {
            return new List<Observation>()
            {
                new TemperatureObservation(ActualSystemTime, Temperature),
                new SpeedObservation(ActualSystemTime, SoundVelocity)
            };
        }
    }
}
