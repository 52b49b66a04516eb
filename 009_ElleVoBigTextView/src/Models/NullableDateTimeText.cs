/*
 * Nullable counterpart of the date/time display: the same four children, each typed DateTime?,
 * receive the same value on every update. Null handling is left to the formatting helpers, except
 * for UNIX time, which is handled inline.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Common.Helpers;
using System;
using ElleVo.Common.Time;

namespace ElleVo.BigTextView.Models
{
    public class NullableDateTimeText : TextItem<DateTime?>
    {
        private readonly TextItem<DateTime?> dateTimeText;
        private readonly TextItem<DateTime?> dateText;
        private readonly TextItem<DateTime?> timeText;
        private readonly TextItem<DateTime?> unixTimeText;

        public NullableDateTimeText(IUniqueName item) : base(item)
        {
            dateTimeText = new TextItem<DateTime?>(UniqueName.CreateForNamespace(item.Id, "Date/Time"), o => o.ToDataTimeString());
            dateText = new TextItem<DateTime?>(UniqueName.CreateForNamespace(item.Id, "Date"), o => o.ToDateString());
            timeText = new TextItem<DateTime?>(UniqueName.CreateForNamespace(item.Id, "Time"), o => o.ToTimeString());
            // A null value shows an empty string; otherwise ToUnixTime's total seconds are shown
            // with one decimal place.
            unixTimeText = new TextItem<DateTime?>(UniqueName.CreateForNamespace(item.Id, "UNIX Time"), o => o.HasValue ? $"{o.Value.ToUnixTime().TotalSeconds:F1}" : String.Empty);

            AddItem(dateTimeText);
            AddItem(dateText);
            AddItem(timeText);
            AddItem(unixTimeText);
        }

        /// <summary>
        /// Overrides the base so null is forwarded unchanged to every child rather than filtered
        /// here.
        /// </summary>
        public override void UpdateData(TimeSpan systemTime, DateTime? data)
        {
            dateTimeText.UpdateData(systemTime, data);
            dateText.UpdateData(systemTime, data);
            timeText.UpdateData(systemTime, data);
            unixTimeText.UpdateData(systemTime, data);
        }
    }
}
