/*
 * Shows the current time three ways as children: the raw system time, the matching UTC date and
 * time, and its local-time form. UpdateData takes one system time and derives the other two from
 * it through TimeController, so all three stay consistent within a call.
 */
using System;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;

namespace ElleVo.BigTextView.Models
{
    public class SystemTimeText : TextItem
    {
        private readonly TextItem<TimeSpan> systemTimeText;
        private readonly DateTimeText localDateTimeText;
        private readonly DateTimeText utcDateTimeText;

        public SystemTimeText(IUniqueName item)
            : base(item)
        {
            systemTimeText = new TextItem<TimeSpan>(
                UniqueName.CreateForNamespace(item.Id, "System"),
                o => o.ToAgeString(1));

            localDateTimeText = new DateTimeText(
                UniqueName.CreateForNamespace(item.Id, "Local"));

            utcDateTimeText = new DateTimeText(
                UniqueName.CreateForNamespace(item.Id, "UTC"));

            AddItem(systemTimeText);
            AddItem(localDateTimeText);
            AddItem(utcDateTimeText);
        }

        public void UpdateData(TimeSpan systemTime)
        {
            // The system time serves as both the update stamp and the value shown.
            systemTimeText.UpdateData(systemTime, systemTime);

            // Local time is converted from this same UTC value rather than read separately, so
            // both show one instant.
            var utcNow = TimeController.UtcFromSystem(systemTime);
            utcDateTimeText.UpdateData(systemTime, utcNow);
            localDateTimeText.UpdateData(systemTime, utcNow.ToLocalTime());
        }
    }
}
