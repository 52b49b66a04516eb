using ElleVo.Common.Interfaces;
using System;
using System.ComponentModel;
using System.Xml.Linq;

namespace ElleVo.Common.Time
{
    /// <summary>
    /// Holds one time window whose start never lies after its end. Every setter restores that order
    /// and raises the change events. The constructor is public, so independent instances can exist
    /// beside Instance.
    /// </summary>
    public class TimeRangeService : INotifyPropertyChanged, IXSerializable
    {
        #region Singleton

        /// <summary>
        /// Created when the type is first used, so the default end is the UTC time of that moment.
        /// </summary>
        private static TimeRangeService instance = new TimeRangeService();

        public static TimeRangeService Instance { get => instance; }

        #endregion Singleton

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #region Private fields for StartTime and EndTime

        private DateTime startTime;
        private DateTime endTime;

        #endregion

        #region Properties

        private static DateTime DefaultEndTime
        {
            get
            {
                return DateTime.UtcNow;
            }
        }

        private static DateTime DefaultStartTime
        {
            get
            {
                // Parse yields Kind Unspecified while the default end is Utc. DateTime comparison
                // ignores Kind, so ordering compares ticks only.
                return DateTime.Parse("2000-01-01");
            }
        }

        #endregion

        #region Constructor

        public TimeRangeService()
        {
            endTime = DefaultEndTime;
            startTime = DefaultStartTime;
        }

        #endregion

        #region Persist and Restore settings

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
               new XAttribute("StartTime", startTime),
               new XAttribute("EndTime", endTime)
               );
        }

        public void FromXElement(XElement element)
        {
            // Start is assigned first, so a stored start later than the current end pushes the end
            // up until the next line sets it. A stored end before the stored start wins: start
            // 10:00 with end 09:00 restores as 09:00–09:00. Events fire twice. A missing attribute
            // falls back to its default, and unparsable text throws.
            StartTime = element.Attribute("StartTime") is { } ? (DateTime)element.Attribute("StartTime") : DefaultStartTime;
            EndTime = element.Attribute("EndTime") is { } ? (DateTime)element.Attribute("EndTime") : DefaultEndTime;
        }

        #endregion

        /// <summary>
        /// Gets or sets the starttime of the time range
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                return startTime;
            }
            set
            {
                startTime = value;

                // The end is clamped rather than the value rejected. Both names are raised because
                // either may have changed.
                if (endTime < startTime)
                {
                    endTime = startTime;
                }
                // Fires before the PropertyChanged notifications, even when the value is
                // unchanged.
                NotifyTimeChanged();

                OnPropertyChanged("StartTime");
                OnPropertyChanged("EndTime");
            }
        }

        /// <summary>
        /// Gets or sets the endtime of the time range
        /// </summary>
        public DateTime EndTime
        {
            get
            {
                return endTime;
            }
            set
            {
                endTime = value;

                if (startTime > endTime)
                {
                    startTime = endTime;
                }

                NotifyTimeChanged();

                OnPropertyChanged("StartTime");
                OnPropertyChanged("EndTime");
            }
        }

        /// <summary>
        /// Calculate if a time range lies withing the startTime and endTime of this object's time range.
        /// </summary>
        /// <param name="testStartTime">Start of time range to be tested.</param>
        /// <param name="testEndTime">End of time range to be tested.</param>
        /// <returns>True if time range is entirely or partially within the object's time range.</returns>
        public bool IsRangeWithinBounds(DateTime testStartTime, DateTime testEndTime)
        {
            bool isRangeWithinBounds = false;

            // Boundaries are inclusive: against bounds 10–20, a test range 5–10 counts. The third
            // check catches a test range spanning the whole window.
            if (testStartTime >= startTime && testStartTime <= endTime)
            {
                isRangeWithinBounds = true;
            }
            if (testEndTime >= startTime && testEndTime <= endTime)
            {
                isRangeWithinBounds = true;
            }
            if (testStartTime < startTime && testEndTime > endTime)
            {
                isRangeWithinBounds = true;
            }

            return isRangeWithinBounds;
        }

        /// <summary>
        /// Indicated if a range of time is within a boundary time range.
        /// </summary>
        /// <param name="rangeStartTime"></param>
        /// <param name="rangeEndTime"></param>
        /// <param name="boundsStartTime"></param>
        /// <param name="boundsEndTime"></param>
        /// <returns>True if testrange is entirely or partially within the bounds.</returns>
        public static bool IsRangeWithinBounds(DateTime rangeStartTime, DateTime rangeEndTime, DateTime boundsStartTime, DateTime boundsEndTime)
        {
            bool isRangeWithinBounds = false;

            if (rangeStartTime >= boundsStartTime && rangeStartTime <= boundsEndTime)
            {
                isRangeWithinBounds = true;
            }
            if (rangeEndTime >= boundsStartTime && rangeEndTime <= boundsEndTime)
            {
                isRangeWithinBounds = true;
            }
            if (rangeStartTime < boundsStartTime && rangeEndTime > boundsEndTime)
            {
                isRangeWithinBounds = true;
            }

            return isRangeWithinBounds;
        }

        /// <summary>
        /// Indicates if two ranges have any overlap
        /// </summary>
        /// <param name="start1"></param>
        /// <param name="end1"></param>
        /// <param name="start2"></param>
        /// <param name="end2"></param>
        /// <returns></returns>
        public static bool RangesOverlap(DateTime start1, DateTime end1, DateTime start2, DateTime end2)
        {
            // Inclusive: 1–5 and 5–9 overlap.
            return start1 <= end2 && start2 <= end1;
        }

        public event EventHandler<EventArgs> TimeChanged;

        public void NotifyTimeChanged()
        {
            // The local copy keeps a handler removed between the check and the call from leaving a
            // null delegate.
            var timeChangedEvent = TimeChanged;
            if (timeChangedEvent != null)
            {
                // Handler exceptions are swallowed, but a throwing handler still stops the
                // handlers after it in the invocation list.
                try
                {
                    timeChangedEvent(this, new EventArgs());
                }
                catch
                {
                }
            }
        }
    }
}
