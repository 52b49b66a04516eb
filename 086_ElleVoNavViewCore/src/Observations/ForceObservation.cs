/*
 * Holds one force reading, kept in a readonly field behind a get-only property, with an optional
 * accuracy, and interpolates linearly between two readings. A reading can be built with no value,
 * from a raw double passed to the Force constructor, or from a Force value with or without an
 * accuracy. ToString prints the UTC time followed by the force.
 */
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.LocalizedResources;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.ComponentModel;

namespace ElleVo.NavViewCore.Observations
{
    [DisplayName("Force")]
    [ObservationPrimaryPropertyType(typeof(Force))]
    public class ForceObservation : Observation, ILerp<ForceObservation>
    {
        /// <summary>
        /// Readonly, so the value is fixed once a constructor sets it, and SigmaForce is the only
        /// part that stays mutable.
        /// </summary>
        private readonly Force force;

        public ForceObservation(TimeSpan systemTime)
            : base(systemTime)
        {
            // Without a given value the field gets a new Force() instead of being left unset.
            force = new Force();
        }

        public ForceObservation(TimeSpan systemTime, double force)
            : base(systemTime)
        {
            this.force = new Force(force);
        }

        public ForceObservation(TimeSpan systemTime, Force force)
            : base(systemTime)
        {
            this.force = force;
        }

        public ForceObservation(TimeSpan systemTime, Force force, Force sigmaForce)
            : this(systemTime, force)
        {
            SigmaForce = sigmaForce;
        }

        public override string DisplayName
        {
            get { return Strings.Force; }
        }

        public Force Force
        {
            get { return force; }
        }

        [DisplayName("Force Accuracy")]
        public Force SigmaForce { get; set; }

        public override ObservationViewModel GetViewModel()
        {
            return new ForceObservationViewModel(this);
        }

        /// <summary>
        /// Uses the same tick-based fraction as the other observations: halfway between readings of
        /// 10 and 20 gives 15, and a time past nextObs extrapolates beyond 20. The result carries
        /// this SigmaForce unchanged.
        /// </summary>
        public ForceObservation Lerp(ForceObservation nextObs, TimeSpan time)
        {
            double lerpValue = (time.Ticks - SystemTime.Ticks) / (double)(nextObs.SystemTime.Ticks - SystemTime.Ticks);

            Force diff = nextObs.Force - Force;
            Force f = Force.Add(diff * lerpValue);

            return new ForceObservation(time, f, SigmaForce);
        }

        public override string ToString()
        {
            return $"{TimeController.UtcFromSystem(SystemTime):HH:mm:ss.fff}: {Force}";
        }
    }
}
