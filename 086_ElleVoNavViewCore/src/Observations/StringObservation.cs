/*
 * Wraps one timestamped string for display. It is marked with string as its primary property type
 * but, unlike the numeric observations, has no interpolation and no ToString override.
 */
namespace ElleVo.NavViewCore.Observations
{
    using System.ComponentModel;
    using Common.Time;
    using System;
    using ViewModels;

    /// <summary>
    /// An observation of a string
    /// </summary>
    [DisplayName("String")]
    [ObservationPrimaryPropertyType(typeof(string))]
    public class StringObservation : Observation
    {
        public StringObservation(TimeSpan systemTime, string value)
            : base(systemTime)
        {
            // The value is stored as given, and the constructor does not reject null.
            Value = value;
        }

        public override string DisplayName { get { return LocalizedResources.Strings.String; } }

        /// <summary>
        /// The string value.
        /// </summary>
        [DisplayName("String Value")]
        public string Value { get; private set; }

        public override ObservationViewModel GetViewModel()
        {
            return new StringObservationViewModel(this);
        }
    }
}
