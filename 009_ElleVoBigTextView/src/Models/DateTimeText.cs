/*
 * Presents a single DateTime as four children: combined date/time, date, time and UNIX time, each
 * formatted by its own helper. The overridden UpdateData passes the same value and system time to
 * every child.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Common.Helpers;
using System;
using ElleVo.Common.Time;

namespace ElleVo.BigTextView.Models
{
    public class DateTimeText : TextItem<DateTime>
    {
        private readonly TextItem<DateTime> dateTimeText;
        private readonly TextItem<DateTime> dateText;
        private readonly TextItem<DateTime> timeText;
        private readonly TextItem<DateTime> unixTimeText;

        public DateTimeText(IUniqueName item) : base(item)
        {
            dateTimeText = new TextItem<DateTime>(UniqueName.CreateForNamespace(item.Id, "Date/Time"), o => o.ToDataTimeString());
            dateText = new TextItem<DateTime>(UniqueName.CreateForNamespace(item.Id, "Date"), o => o.ToDateString());
            timeText = new TextItem<DateTime>(UniqueName.CreateForNamespace(item.Id, "Time"), o => o.ToTimeString());
            // UNIX time is printed as ToUnixTime's total seconds with one decimal place (format
            // F1).
            unixTimeText = new TextItem<DateTime>(UniqueName.CreateForNamespace(item.Id, "UNIX Time"), o => $"{o.ToUnixTime().TotalSeconds:F1}");

            AddItem(dateTimeText);
            AddItem(dateText);
            AddItem(timeText);
            AddItem(unixTimeText);
        }

        /// <summary>
        /// Overrides the base so the value goes to the four children; the base UpdateData is not
        /// called here.
        /// </summary>
        public override void UpdateData(TimeSpan systemTime, DateTime data)
        {
            dateTimeText.UpdateData(systemTime, data);
            dateText.UpdateData(systemTime, data);
            timeText.UpdateData(systemTime, data);
            unixTimeText.UpdateData(systemTime, data);
        }
    }
}
