/*
 * Holds a timestamped vertical velocity with an optional sigma, following the same pattern as the
 * speed observation. VelocityZ is fixed at construction and SigmaVelocityZ may be changed later.
 * Both start as Speed.Invalid when not supplied.
 */
namespace ElleVo.NavViewCore.Observations
{
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using Common.Units;
    using ViewModels;

    [DataContract]
    [DisplayName("Vertical Velocity")]
    [ObservationPrimaryPropertyType(typeof(Speed))] // do not know how to calculate other properties
    public class VelocityVerticalObservation : Observation, ILerp<VelocityVerticalObservation>
    {
        public VelocityVerticalObservation(TimeSpan systemTime) : base(systemTime)
        {
            VelocityZ = Speed.Invalid;
            SigmaVelocityZ = Speed.Invalid;
        }

        public VelocityVerticalObservation(TimeSpan systemTime, Speed z) : base(systemTime)
        {
            VelocityZ = z;
            SigmaVelocityZ = Speed.Invalid;
        }

        /// <summary>
        /// Runs the two-argument constructor first, which sets the sigma to Speed.Invalid, then
        /// replaces it with sigmaZ.
        /// </summary>
        public VelocityVerticalObservation(TimeSpan systemTime, Speed z, Speed sigmaZ) : this(systemTime, z)
        {
            SigmaVelocityZ = sigmaZ;
        }

        #region Observation

        public override string DisplayName => LocalizedResources.Strings.VerticalVelocity;

        #endregion

        #region Observation Properties

        public Speed VelocityZ { get; }

        [DisplayName("Sigma Z")]
        public Speed SigmaVelocityZ { get; set; }

        #endregion

        #region Observation Virtual Methods

        public override ObservationViewModel GetViewModel()
        {
            return new VelocityVerticalObservationViewModel(this);
        }

        #endregion

        #region ILerp

        public VelocityVerticalObservation Lerp(VelocityVerticalObservation nextObs, TimeSpan time)
        {
            // Time fraction between the two observations. For example, this at 0 s, nextObs at 10
            // s and time 5 s give t = 0.5, so -1 m/s and 1 m/s interpolate to 0 m/s.
            double t = (double) (time.Ticks - SystemTime.Ticks) / (nextObs.SystemTime.Ticks - SystemTime.Ticks);
            Speed diffVelocityZ = nextObs.VelocityZ - VelocityZ;
            Speed updatedZ = VelocityZ.Add(diffVelocityZ * t);

            // The result keeps this observation's sigma instead of interpolating it.
            return new VelocityVerticalObservation(time, updatedZ, SigmaVelocityZ);
        }

        #endregion
    }
}
