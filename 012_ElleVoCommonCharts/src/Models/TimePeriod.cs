using System;
using ElleVo.Common.Time;

namespace ElleVo.Common.Charts.Models
{
    /// <summary>
    /// A span of time with the text shown for it. Duration is negative when End precedes Start;
    /// nothing here enforces ordering.
    /// </summary>
    public class TimePeriod
    {
        public TimePeriod(DateTime start, DateTime end, string dataType = null, string dataDisplayText = null)
        {
            Start = start;
            End = end;
            // Without a data type the text is just the range; with one, the type sits on its own
            // line above either the range or the supplied text, which replaces the range entirely.
            if (dataType == null)
            {
                DisplayText = $"{Start.ToDateTimeUserString()} - {End.ToDateTimeUserString()} ({DateTimePreferences.DateTimeKindDisplay})";
            }
            else if (dataDisplayText == null)
            {
                DisplayText = $"{dataType}{Environment.NewLine}{Start.ToDateTimeUserString()} - {End.ToDateTimeUserString()} ({DateTimePreferences.DateTimeKindDisplay})";
            }
            else
            {
                DisplayText = $"{dataType}{Environment.NewLine}{dataDisplayText}";
            }
        }

        public DateTime Start { get; private set; }

        public DateTime End { get; private set; }

        public TimeSpan Duration => End - Start;

        public string DisplayText { get; private set; }
    }
}
