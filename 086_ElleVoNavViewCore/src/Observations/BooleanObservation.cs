/*
 * Wraps one timestamped bool for display. It supplies a localized name, a view model and a
 * timestamped text form but, unlike the numeric observations, has no interpolation.
 */
namespace ElleVo.NavViewCore.Observations
{
    using System.ComponentModel;
    using Common.Time;
    using System;
    using ViewModels;

    /// <summary>
    /// An observation of a bool value
    /// </summary>
    [DisplayName("Boolean")]
    public class BooleanObservation : Observation
    {
        public BooleanObservation(TimeSpan systemTime, bool value)
            : base(systemTime)
        {
            Value = value;
        }

        public override string DisplayName { get { return LocalizedResources.Strings.Boolean; } }

        /// <summary>
        /// The Boolean value.
        /// </summary>
        [DisplayName("Boolean Value")]
        public bool Value { get; private set; }

        public override ObservationViewModel GetViewModel()
        {
            return new BooleanObservationViewModel(this);
        }

        public override string ToString()
        {
            // Formats as the UTC time to milliseconds, a colon and the value, e.g. "12:00:01.250:
            // True".
            return $"{UtcTime.ToString("HH:mm:ss.fff")}: {Value}";
        }
    }
}
