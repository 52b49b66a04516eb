/*
 * Holds a timestamped scalar speed with an optional sigma, both Speed.Invalid until given. Speed
 * is fixed at construction while SigmaSpeed may be changed later. Lerp interpolates only the
 * speed.
 */
namespace ElleVo.NavViewCore.Observations
{
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using Common.Units;
    using ViewModels;

    [DataContract]
    [DisplayName("Speed")]
    [ObservationPrimaryPropertyType(typeof(Speed))] // do not know how to calculate other properties
    public class SpeedObservation : Observation, ILerp<SpeedObservation>
    {
        public SpeedObservation(TimeSpan systemTime) : base(systemTime)
        {
            Speed = Speed.Invalid;
            SigmaSpeed = Speed.Invalid;
        }

        public SpeedObservation(TimeSpan systemTime, Speed z) : base(systemTime)
        {
            Speed = z;
            SigmaSpeed = Speed.Invalid;
        }

        /// <summary>
        /// Chains to the two-argument constructor, which sets SigmaSpeed to Speed.Invalid, then
        /// overwrites it with sigmaZ.
        /// </summary>
        public SpeedObservation(TimeSpan systemTime, Speed z, Speed sigmaZ) : this(systemTime, z)
        {
            SigmaSpeed = sigmaZ;
        }

        #region Observation

        public override string DisplayName => LocalizedResources.Strings.Speed;

        #endregion

        #region Observation Properties

        public Speed Speed { get; }

        [DisplayName("Sigma Speed")]
        public Speed SigmaSpeed { get; set; }

        #endregion

        #region Observation Virtual Methods

        public override ObservationViewModel GetViewModel()
        {
            return new SpeedObservationViewModel(this);
        }

        #endregion

        #region ILerp

        public SpeedObservation Lerp(SpeedObservation nextObs, TimeSpan time)
        {
            // For example, 2 m/s at 10 s and 4 m/s at 18 s give t = 2 / 8 = 0.25 at 12 s, so the
            // result is 2.5 m/s. SigmaSpeed is taken from this observation.
            double t = (double) (time.Ticks - SystemTime.Ticks) / (nextObs.SystemTime.Ticks - SystemTime.Ticks);
            Speed diffSpeed = nextObs.Speed - Speed;
            Speed updatedVal = Speed.Add(diffSpeed * t);
            return new SpeedObservation(time, updatedVal, SigmaSpeed);
        }

        #endregion
    }
}
