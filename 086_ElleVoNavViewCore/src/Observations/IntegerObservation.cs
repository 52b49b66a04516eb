/*
 * Stores one timestamped int and interpolates it like the double observation, with equal
 * timestamps guarded and the interpolated value truncated back to an int.
 */
namespace ElleVo.NavViewCore.Observations
{
    using System.ComponentModel;
    using Common.Time;
    using System;
    using ViewModels;

    /// <summary>
    /// An observation of an integer value
    /// </summary>
    [DisplayName("Integer")]
    [ObservationPrimaryPropertyType(typeof(int))]
    public class IntegerObservation : Observation, ILerp<IntegerObservation>
    {
        public IntegerObservation(TimeSpan systemTime, int value)
            : base(systemTime)
        {
            Value = value;
        }

        public override string DisplayName { get { return LocalizedResources.Strings.Integer; } }

        /// <summary>
        /// The Integer value.
        /// </summary>
        [DisplayName("Integer Value")]
        public int Value { get; }

        public override ObservationViewModel GetViewModel()
        {
            return new IntegerObservationViewModel(this);
        }

        public IntegerObservation Lerp(IntegerObservation nextObs, TimeSpan time)
        {
            // Fraction between the two timestamps. Equal stamps give a fraction of zero.
            var spanTicks = nextObs.SystemTime.Ticks - SystemTime.Ticks;
            var dValueSeconds = spanTicks == 0 ? 0.0 : ((double)(time.Ticks - SystemTime.Ticks)) / spanTicks;
            var dValue = nextObs.Value - Value;
            // The product is a double, so the interpolation itself runs in floating point before
            // the cast.
            var valueForTime = Value + (dValue * dValueSeconds);
            // The cast truncates toward zero: Value 10, next 13 and fraction 0.5 give 11.5 and
            // store 11, while a result of -1.5 stores -1. A fraction of zero returns this value at
            // the new time.
            return new IntegerObservation(time, (int)valueForTime);
        }
    }
}
