/*
 * Shows a date-time observation as one text row under the parent, named from the parent's Name and
 * refreshed with the observation's value.
 */
namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Interfaces;
    using System;

    internal class DateTimeObservationText: ObservationText<DateTimeObservation>
    {
        private readonly TextItem<DateTime> timeSpanText;
        public DateTimeObservationText(TextItem parent): base(parent)
        {
            // The "G" pattern gives the current culture's short date followed by its long time, so
            // seconds are kept while fractions of a second are dropped.
            timeSpanText = new TextItem<DateTime>(CreateUniqueName("DateTime", parent.Name), (o) => o.ToString("G"));
            AddItem(timeSpanText);
        }

        public override void UpdateData(DateTimeObservation observation)
        {
            if (null == observation)
            {
                return;
            }
            
            base.UpdateData(observation);
            timeSpanText.UpdateData(observation.SystemTime, observation.Value);
        }
    }
}
