/*
 * Holds one torque reading, kept in a readonly field exposed through a get-only property, with an
 * optional accuracy, and interpolates linearly between two readings. Unlike ForceObservation, the
 * three-argument constructor sets both fields directly instead of chaining to the two-argument
 * one.
 */
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.LocalizedResources;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.ComponentModel;

namespace ElleVo.NavViewCore.Observations
{
    [DisplayName("Torque")]
    [ObservationPrimaryPropertyType(typeof(Torque))]
    public class TorqueObservation : Observation, ILerp<TorqueObservation>
    {
        private readonly Torque torque;

        public TorqueObservation(TimeSpan systemTime)
            : base(systemTime)
        {
            torque = new Torque();
        }

        /// <summary>
        /// The parameter named force supplies the torque value.
        /// </summary>
        public TorqueObservation(TimeSpan systemTime, Torque force)
            : base(systemTime)
        {
            torque = force;
        }

        public TorqueObservation(TimeSpan systemTime, Torque force, Torque sigmaTorque)
            : base(systemTime)
        {
            torque = force;
            SigmaTorque = sigmaTorque;
        }

        public override string DisplayName
        {
            get { return Strings.Torque; }
        }

        public Torque Torque
        {
            get { return torque; }
        }

        [DisplayName("Torque Accuracy")]
        public Torque SigmaTorque { get; set; }

        public override ObservationViewModel GetViewModel()
        {
            return new TorqueObservationViewModel(this);
        }

        /// <summary>
        /// The fraction is (time − this time) / (next time − this time) in ticks. E.g. readings of
        /// 4 at 0 s and 8 at 2 s, asked for 0.5 s, give 0.25 and 4 + 4 × 0.25 = 5. SigmaTorque is
        /// copied, not interpolated.
        /// </summary>
        public TorqueObservation Lerp(TorqueObservation nextObs, TimeSpan time)
        {
            double lerpValue = (time.Ticks - SystemTime.Ticks) / (double)(nextObs.SystemTime.Ticks - SystemTime.Ticks);

            Torque diff = nextObs.Torque - Torque;
            Torque t = Torque.Add(diff * lerpValue);

            return new TorqueObservation(time, t, SigmaTorque);
        }

        public override string ToString()
        {
            return $"{TimeController.UtcFromSystem(SystemTime):HH:mm:ss.fff}: {Torque}";
        }
    }
}
