/*
 * Stores one timestamped double and interpolates linearly between two samples by the fraction of
 * elapsed ticks, returning a new observation stamped with the requested time.
 */
namespace ElleVo.NavViewCore.Observations
{
    using System.ComponentModel;
    using Common.Time;
    using System;
    using ViewModels;

    /// <summary>
    /// An observation of a double value
    /// </summary>
    [DisplayName("Double")]
    [ObservationPrimaryPropertyType(typeof(double))]
    public class DoubleObservation : Observation, ILerp<DoubleObservation>
    {
        public DoubleObservation(TimeSpan systemTime, double value)
            : base(systemTime)
        {
            Value = value;
        }

        public override string DisplayName { get { return LocalizedResources.Strings.Double; } }

        /// <summary>
        /// The Double value.
        /// </summary>
        [DisplayName("Double Value")]
        public double Value { get; }

        public override ObservationViewModel GetViewModel()
        {
            return new DoubleObservationViewModel(this);
        }

        public DoubleObservation Lerp(DoubleObservation nextObs, TimeSpan time)
        {
            // E.g. this at 0 ticks with Value 2 and nextObs at 10 ticks with Value 6, at time 5:
            // the fraction is 0.5, the delta is 4 and the result is 4. A time past nextObs
            // extrapolates beyond 6.
            var dValueSeconds = ((double)(time.Ticks - SystemTime.Ticks)) / (nextObs.SystemTime.Ticks - SystemTime.Ticks);
            var dValue = nextObs.Value - Value;
            var valueForTime = Value + (dValue * dValueSeconds);
            return new DoubleObservation(time, valueForTime);
        }
    }
}
