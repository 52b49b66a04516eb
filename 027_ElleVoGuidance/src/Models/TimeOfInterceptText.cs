/*
 * Shows an optional time of intercept as two children, one in local time and one in UTC; a missing
 * value invalidates both.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using System;

namespace ElleVo.Guidance.Models
{
    public class TimeOfInterceptText : TextItem
    {
        private NullableDateTimeText toiLocalText;
        private NullableDateTimeText toiUtcText;

        public TimeOfInterceptText(IUniqueName item) : base(item)
        {
            toiLocalText = new NullableDateTimeText(UniqueName.CreateForNamespace(Id, "Local"));
            toiUtcText = new NullableDateTimeText(UniqueName.CreateForNamespace(Id, "UTC"));

            AddItem(toiLocalText);
            AddItem(toiUtcText);
        }

        public void UpdateData(TimeSpan systemTime, DateTime? data)
        {
            if (!data.HasValue || data == null)
            {
                InvalidateSelfAndChildren();
                return;
            }

            // Conversion follows DateTime.Kind: ToLocalTime treats an Unspecified value as UTC,
            // and ToUniversalTime treats it as local.
            toiLocalText.UpdateData(systemTime, data.Value.ToLocalTime());
            toiUtcText.UpdateData(systemTime, data.Value.ToUniversalTime());
        }
    }
}
