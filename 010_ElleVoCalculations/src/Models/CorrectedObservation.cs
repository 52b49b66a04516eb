/*
 * Pairs an incoming observation with its corrected form and records the producing source's Id and
 * MaxAge at construction. Consumers can then tell sources apart and judge staleness without
 * holding the source, and Rotations carries the attitude used for the correction.
 */
using System;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models
{
    public class Rotations
    {
        public HeadingObservation HeadingObservation { get; set; }
        public PitchRollObservation PitchRollObservation { get; set; }
    }

    public class CorrectedObservation<T> where T : Observation
   {
      /// <summary>
      /// observationSource is dereferenced immediately, so it cannot be null.
      /// </summary>
      public CorrectedObservation(T observed, T corrected, IObservationSource<T> observationSource)
      {
         Observed = observed;
         Corrected = corrected;
         ObservationSourceId = observationSource.Id;
         MaxAge = observationSource.MaxAge;
      }

      /// <summary>
      /// Timestamps come from the uncorrected observation, so Observed must be set.
      /// </summary>
      public TimeSpan SystemTime
      {
         get { return Observed.SystemTime; }
      }
      
      public T Observed { get; set; }
      public T Corrected { get; set; }
      public Guid ObservationSourceId { get; }
      public TimeSpan MaxAge { get; }

      public Rotations Rotations { get; set; }
   }
}
