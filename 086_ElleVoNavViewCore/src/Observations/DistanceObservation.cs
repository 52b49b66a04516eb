/*
 * Holds one distance reading between a source and a target, with an optional accuracy, and
 * supports linear interpolation between two readings over time. The constructors form a chain: the
 * three-argument form calls the two-argument one and then sets the accuracy.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.LocalizedResources;
using ElleVo.NavViewCore.Observations.ViewModels;
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace ElleVo.NavViewCore.Observations
{
    [DisplayName("Distance")]
    [ObservationPrimaryPropertyType(typeof(Length))]
    public class DistanceObservation : Observation, ILerp<DistanceObservation>
    {
        /// <summary>
        /// Leaves Distance and SigmaDistance at their default values, and because Distance has no
        /// setter it keeps that default for the life of the instance.
        /// </summary>
        public DistanceObservation(TimeSpan systemTime) 
            : base(systemTime)
        {
        }

        public DistanceObservation(TimeSpan systemTime, Length distance) 
            : base(systemTime)
        {
            Distance = distance;
        }

        public DistanceObservation(TimeSpan systemTime, Length distance, Length sigmaDistance) 
            : this(systemTime, distance)
        {
            SigmaDistance = sigmaDistance;
        }

        public override string DisplayName
        {
            get { return Strings.Distance; }
        }

        public Length Distance { get; }

        [DisplayName("Distance Accuracy")]
        public Length SigmaDistance { get; set; }

        [Browsable(false)]
        public IUniqueName Source { get; set; }

        [Browsable(false)]
        public IUniqueName Target { get; set; }

        public override ObservationViewModel GetViewModel()
        {
            return new DistanceObservationViewModel(this);
        }

        /// <summary>
        /// The fraction is the ticks elapsed since this reading divided by the ticks between the
        /// two readings, so asking for this SystemTime returns this distance and asking for
        /// nextObs.SystemTime returns nextObs's. The result keeps this accuracy, and Source and
        /// Target are not copied onto it.
        /// </summary>
        public DistanceObservation Lerp(DistanceObservation nextObs, TimeSpan time)
        {
            double lerpValue = (time.Ticks - SystemTime.Ticks) / (double)(nextObs.SystemTime.Ticks - SystemTime.Ticks);

            Length diff = nextObs.Distance - Distance;
            Length dist = Distance.Add(diff * lerpValue);

            return new DistanceObservation(time, dist, SigmaDistance);
        }
    }
}
