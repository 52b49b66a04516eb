/*
 * Holds one timestamped angle with an optional accuracy, and makes time-interpolated copies for
 * any caller that works through ILerp. Interpolation steps from this sample towards a later one
 * along Angle.ShortestAngle rather than by plain subtraction.
 */
namespace ElleVo.NavViewCore.Observations
{
    using System;
    using System.ComponentModel;
    using Common.Time;
    using Common.Units;
    using ViewModels;

    /// <summary>
    /// An observation of a single angle
    /// </summary>
    [DisplayName("Angle")]
    [ObservationPrimaryPropertyType(typeof(Angle))]
    public class AngleObservation : Observation, ILerp<AngleObservation>
    {
        public AngleObservation(TimeSpan systemTime)
            : base(systemTime)
        {
            // Without an angle argument the value starts as Angle.Invalid, and SigmaAngle keeps
            // its default.
            Angle = Angle.Invalid;
        }

        public AngleObservation(TimeSpan systemTime, Angle angle)
            : base(systemTime)
        {
            Angle = angle;
        }

        public AngleObservation(TimeSpan systemTime, Angle angle, Angle sigmaAngle)
            : this(systemTime, angle)
        {
            SigmaAngle = sigmaAngle;
        }

        public override string DisplayName { get { return LocalizedResources.Strings.Angle; } }

        public Angle Angle { get; }

        [DisplayName("Angle Accuracy")]
        public Angle SigmaAngle { get; set; }

        public override ObservationViewModel GetViewModel()
        {
            return new AngleObservationViewModel(this);
        }

        public AngleObservation Lerp(AngleObservation nextObs, TimeSpan time)
        {
            // Fraction of the way from this timestamp to nextObs; e.g. stamps of 100 and 300 ticks
            // with time 200 give 0.5. Times outside that span give fractions below 0 or above 1,
            // so the result extrapolates.
            var angleDeltaSeconds = ((double)(time.Ticks - SystemTime.Ticks)) / (nextObs.SystemTime.Ticks - SystemTime.Ticks);
            var angleDelta = Angle.ShortestAngle(Angle, nextObs.Angle);
            var angleForTime = this.Angle.Add(angleDelta * angleDeltaSeconds);
            // The accuracy is not interpolated: the new sample gets this observation's SigmaAngle.
            return new AngleObservation(time, angleForTime, SigmaAngle);
        }
        public override string ToString()
        {
            return $"{UtcTime.ToString("HH:mm:ss.fff")}: {Angle}";
        }
    }
}
