/*
 * Wraps a single DateTime value as a time-stamped observation. It provides a localized display
 * name, a view model for display, and a text form made of the observation's UTC time followed by
 * the value.
 */
using System;
using System.ComponentModel;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;
using ObservationViewModel = ElleVo.NavViewCore.Observations.ViewModels.ObservationViewModel;

namespace ElleVo.NavViewCore.Observations
{
    [DisplayName("DateTime")]
    [ObservationPrimaryPropertyType(typeof(DateTime))]
    public class DateTimeObservation : Observation
    {

        public DateTimeObservation(TimeSpan systemTime, DateTime value)
            : base(systemTime)
        {
            Value = value;
        }

        public override string DisplayName => LocalizedResources.Strings.DateTime;
        [DisplayName("DateTime Value")]
        public DateTime Value { get; }

        public override ObservationViewModel GetViewModel()
        {
            return new DateTimeObservationViewModel(this);
        }
        public override string ToString()
        {
            // The stamp shows hours, minutes, seconds and milliseconds with no date. The value
            // uses the current culture's default DateTime format.
            return $"{UtcTime.ToString("HH:mm:ss.fff")}: {Value.ToString()}";
        }

    }
}
