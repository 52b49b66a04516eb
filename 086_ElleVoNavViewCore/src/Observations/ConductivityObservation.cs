/*
 * Holds one conductivity reading with an optional accuracy and can produce a reading at another
 * time by linear interpolation toward a later reading. The two-argument constructor marks the
 * accuracy as Conductivity.Invalid, while the three-argument one takes the accuracy from the
 * caller.
 */
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.LocalizedResources;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.ComponentModel;

namespace ElleVo.NavViewCore.Observations
{
    [DisplayName("Conductivity")]
    [ObservationPrimaryPropertyType(typeof(Conductivity))]
    public class ConductivityObservation : Observation
    {

        public ConductivityObservation(TimeSpan systemTime, Conductivity conductivity)
            : base(systemTime)
        {
            Conductivity = conductivity;
            SigmaConductivity = Conductivity.Invalid;
        }

        public ConductivityObservation(TimeSpan systemTime, Conductivity conductivity, Conductivity sigmaConductivity)
            : base(systemTime)
        {
            Conductivity = conductivity;
            SigmaConductivity = sigmaConductivity;
        }

        public override string DisplayName
        {
            get { return Strings.Conductivity; }
        }

        /// <summary>
        /// Get-only, so the reading is fixed at construction and only the accuracy can change
        /// afterwards.
        /// </summary>
        public Conductivity Conductivity { get; }

        [DisplayName("Conductivity Accuracy")]
        public Conductivity SigmaConductivity { get; set; }

        public override ObservationViewModel GetViewModel()
        {
            return new ConductivityObservationViewModel(this);
        }
        /// <summary>
        /// Interpolates from this reading toward nextObs. E.g. this reading at 10 s with value 2
        /// and nextObs at 20 s with value 6, asked for 15 s, give a fraction of 0.5 and 2 + (6 − 2)
        /// × 0.5 = 4. Times outside the pair extrapolate, and the two timestamps must differ
        /// because their tick difference is the divisor. The accuracy is copied from this reading,
        /// not interpolated.
        /// </summary>
        public ConductivityObservation Lerp(ConductivityObservation nextObs, TimeSpan time)
        {
            double lerpValue = (time.Ticks - SystemTime.Ticks) / (double)(nextObs.SystemTime.Ticks - SystemTime.Ticks);

            Conductivity diff = nextObs.Conductivity - Conductivity;
            Conductivity d = Conductivity.Add(diff * lerpValue);
            
            return new ConductivityObservation(time, d) { SigmaConductivity = SigmaConductivity };
        }

        public override string ToString()
        {
            return $"{TimeController.UtcFromSystem(SystemTime):HH:mm:ss.fff}: {Conductivity}";
        }
    }
}
