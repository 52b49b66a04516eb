/*
 * Holds one sound velocity reading, parsed from a single numeric text value in metres per second,
 * and offers it as a view model and as one SpeedObservation. The attributes label the sentence
 * "Valeport" and declare that it yields Speed observations.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations
{
    [DataSentenceDescriptor("Valeport")]
    [ObservationTypes(ObservationType.Speed)]
    public class ValeportSoundVelocitySentence : DataSentence
    {
        /// <summary>
        /// Leaves SoundVelocity at its default value. Only the other constructor parses a reading.
        /// </summary>
        public ValeportSoundVelocitySentence(TimeSpan systemTime) 
            : base(systemTime)
        {
        }

        public ValeportSoundVelocitySentence(TimeSpan systemTime, string data) 
            : base(systemTime)
        {
            // Parsed with the invariant culture, so "1500.25" always reads as 1500.25 m/s. Empty
            // or non-numeric data throws instead of giving an Invalid speed.
            double v = double.Parse(data, CultureInfo.InvariantCulture);

            this.SystemTime = systemTime;
            this.SoundVelocity = Speed.FromMetersPerSecond(v);
        }

        #region ISentenceObservable Methods

        public Speed SoundVelocity { get; private set; }

        public override DataSentenceViewModel ViewModel
        {
            get 
            {
                return new ValeportSoundVelocityViewModel(this);
            }
        }

        public override List<Observation> ToObservations()
        {
            // Always returns a list with exactly one speed observation, timed at ActualSystemTime.
            return new List<Observation> { new SpeedObservation(ActualSystemTime, this.SoundVelocity) };
        }
        #endregion


    }
}
