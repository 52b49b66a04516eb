/*
 * Shows a time-span observation as one text row, named from the parent's Name and refreshed with
 * the observation's value.
 */
namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Interfaces;
    using System;

    internal class TimeSpanObservationText: ObservationText<TimeSpanObservation>
    {
        private readonly TextItem<TimeSpan> timeSpanText;

        public TimeSpanObservationText(TextItem parent): base(parent)
        {
            // The "G" pattern always includes days and seven fractional digits, so 1 h 2 min 3 s
            // becomes "0:01:02:03.0000000", with the culture's decimal separator.
            timeSpanText = new TextItem<TimeSpan>(CreateUniqueName("TimeSpan", parent.Name), (o) => o.ToString("G"));
            AddItem(timeSpanText);
        }

        public override void UpdateData(TimeSpanObservation observation)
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
