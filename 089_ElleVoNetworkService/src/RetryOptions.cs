using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace ElleVo.NetworkService
{
    /// <summary>
    /// Back-off rules for retrying after failures: the first retry waits MinBackoff, every further
    /// failure doubles the wait, at most MaxDoubling times, and no wait is longer than MaxBackoff.
    /// </summary>
    public class RetryOptions : INotifyPropertyChanged
    {
        private TimeSpan minBackoff = TimeSpan.FromSeconds(1);
        private TimeSpan maxBackoff = TimeSpan.FromMinutes(1);
        private int maxDoubling = 6;

        public event PropertyChangedEventHandler PropertyChanged;

        public TimeSpan MinBackoff
        {
            get => minBackoff;
            set
            {
                if (value < TimeSpan.Zero || value == minBackoff)
                    return;
                minBackoff = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(MinBackoffString));
            }
        }

        public TimeSpan MaxBackoff
        {
            get => maxBackoff;
            set
            {
                if (value < TimeSpan.Zero || value == maxBackoff)
                    return;
                maxBackoff = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(MaxBackoffString));
            }
        }

        /// <summary>
        /// How many times the wait may double before it stops growing. Negative values are taken
        /// as zero.
        /// </summary>
        public int MaxDoubling
        {
            get => maxDoubling;
            set
            {
                value = Math.Max(0, value);
                if (value == maxDoubling)
                    return;
                maxDoubling = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// MinBackoff as text (hh:mm:ss); text that is no time span leaves the value as it is.
        /// </summary>
        public string MinBackoffString
        {
            get => FormatTimeSpan(MinBackoff);
            set
            {
                if (TryParseTimeSpan(value, out TimeSpan timeSpan))
                    MinBackoff = timeSpan;
            }
        }

        /// <summary>
        /// MaxBackoff as text (hh:mm:ss); text that is no time span leaves the value as it is.
        /// </summary>
        public string MaxBackoffString
        {
            get => FormatTimeSpan(MaxBackoff);
            set
            {
                if (TryParseTimeSpan(value, out TimeSpan timeSpan))
                    MaxBackoff = timeSpan;
            }
        }

        /// <summary>
        /// The wait before the next attempt after failureCount failures in a row: MinBackoff for
        /// the first, doubled for each further one up to MaxDoubling doublings, never more than
        /// MaxBackoff. No failures means no wait.
        /// </summary>
        public TimeSpan GetTimeToWait(int failureCount)
        {
            if (failureCount <= 0)
                return TimeSpan.Zero;

            int doublings = Math.Min(failureCount - 1, MaxDoubling);
            double ticks = MinBackoff.Ticks * Math.Pow(2, doublings);
            if (ticks >= MaxBackoff.Ticks)
                return MaxBackoff;
            return TimeSpan.FromTicks((long)ticks);
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("MinBackoff", FormatTimeSpan(MinBackoff)),
                new XElement("MaxBackoff", FormatTimeSpan(MaxBackoff)),
                new XElement("MaxDoubling", MaxDoubling.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Reads what ToXElement writes; a missing element or value keeps the current setting.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
                return;
            MinBackoffString = element.Element("MinBackoff")?.Value;
            MaxBackoffString = element.Element("MaxBackoff")?.Value;
            if (int.TryParse(element.Element("MaxDoubling")?.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int doubling))
                MaxDoubling = doubling;
        }

        private static string FormatTimeSpan(TimeSpan value)
            => value.ToString("c", CultureInfo.InvariantCulture);

        private static bool TryParseTimeSpan(string text, out TimeSpan value)
            => TimeSpan.TryParse(text?.Trim() ?? string.Empty, CultureInfo.InvariantCulture, out value);

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
