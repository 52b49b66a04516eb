/*
 * Wraps a single TimeSpan value as a time-stamped observation. It provides a localized display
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
    [DisplayName("TimeSpan")]
    [ObservationPrimaryPropertyType(typeof(TimeSpan))]
    public class TimeSpanObservation : Observation
    {

        public TimeSpanObservation(TimeSpan systemTime, TimeSpan value)
            : base(systemTime)
        {
            Value = value;
        }

        public override string DisplayName => LocalizedResources.Strings.TimeSpan;
        [DisplayName("TimeSpan Value")]
        public TimeSpan Value { get; }

        public override ObservationViewModel GetViewModel()
        {
            return new TimeSpanObservationViewModel(this);
        }

        public override string ToString()
        {
            // The stamp shows the time of day to the millisecond. The value uses TimeSpan's
            // default format, which does not depend on culture.
            return $"{UtcTime.ToString("HH:mm:ss.fff")}: {Value.ToString()}";
        }
    }
}
