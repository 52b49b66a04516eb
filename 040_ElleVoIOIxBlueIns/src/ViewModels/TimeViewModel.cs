/*
 * Holds the display strings for the INS time status. Each Update overload takes one decoded
 * sentence type, ignores null, and refreshes only the field that sentence carries, so fields
 * change independently as sentences arrive. The setters raise a change notification only when the
 * text actually differs.
 */
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;
using ElleVo.IO.IxBlueIns.DataSentences;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    public class TimeViewModel : BindableObject
    {
        private string timeFilter;
        private string timeStatus;
        private string utcTime;
        private string utcSyncTime;

        public string TimeFilter
        {
            get => timeFilter;
            set
            {
                if (timeFilter != value)
                {
                    timeFilter = value;
                    NotifyOfPropertyChange(nameof(TimeFilter));
                }
            }
        }

        public string TimeStatus
        {
            get => timeStatus;
            set
            {
                if (timeStatus != value)
                {
                    timeStatus = value;
                    NotifyOfPropertyChange(nameof(TimeStatus));
                }
            }
        }

        public string UtcTime
        {
            get => utcTime;
            set
            {
                if (utcTime != value)
                {
                    utcTime = value;
                    NotifyOfPropertyChange(nameof(UtcTime));
                }
            }
        }

        public string UtcSyncTime
        {
            get => utcSyncTime;
            set
            {
                if (utcSyncTime != value)
                {
                    utcSyncTime = value;
                    NotifyOfPropertyChange(nameof(UtcSyncTime));
                }
            }
        }

        public void Update(GpsFilterSentence gpsSentence)
        {
            if (gpsSentence is null)
            {
                return;
            }

            // The GPS filter value is shown as its enum name.
            TimeFilter = gpsSentence.Filter.ToString();
        }

        public void Update(IxSeaTimeDataSentence ds)
        {
            if (ds is null)
            {
                return;
            }

            UtcTime = ds.ValidityTime.ToTimeUserString();
        }

        public void Update(IxSeaUtcDataSentence ds)
        {
            if (ds is null)
            {
                return;
            }

            UtcSyncTime = ds.Utc.ToTimeUserString();
        }

        /// <summary>
        /// TimeStatus becomes "UTC Syncro" when the UTC_DETECTED bit is set in MsbStatus and an
        /// empty string otherwise. A later status sentence without the bit therefore clears the
        /// text.
        /// </summary>
        public void Update(StatusDataSentence statusSentence)
        {
            if (statusSentence is null)
            {
                return;
            }

            string state = string.Empty;
            if (statusSentence.MsbStatus.HasFlag(StatusDataSentence.MsbBits.UTC_DETECTED))
            {
                state += "UTC Syncro";
            }

            TimeStatus = state;
        }
    }
}
