/*
 * Holds one alert as a bindable record: an Id set at construction, the event text, sender, type,
 * and UTC times for when it was triggered, cleared and acknowledged. Read-only strings show those
 * times in the local zone. Clearing and acknowledging go through ClearEvent and AckEvent, which
 * store the time and then call Refresh.
 */
using System;
using System.Globalization;
using ElleVo.Common.ViewModel;


namespace ElleVo.AppCore.Alerts.Models
{
    public class AlertEvent : BindableObject, IAlertEvent
    {
        public AlertEvent()
        {
            // Each new instance gets its own Guid without any caller input, but the public setter
            // still lets a caller replace it.
            Id = Guid.NewGuid();
        }

        public Guid Id { get; set; }

        public string Event { get; set; }

        /// <summary>
        /// ToLocalTime treats a value of DateTimeKind.Unspecified as UTC, so an unmarked time is
        /// still shown shifted by the local offset.
        /// </summary>
        public DateTime UtcTime { get; set; }

        /// <summary>
        /// Time alert was triggered. Format in local time zone.
        /// </summary>
        public string DisplayTime => UtcTime.ToLocalTime().ToString("ddd, dd MMM yyyy HH:mm:ss zzz", CultureInfo.InvariantCulture);

        DateTime? utcTimeCleared;
        public DateTime? UtcTimeCleared
        {
            get { return utcTimeCleared; }
            set
            {
                utcTimeCleared = value;
                // DisplayTimeCleared is computed from this field and has no setter of its own, so
                // its change is raised here as well.
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(nameof(DisplayTimeCleared));
            }
        }

        /// <summary>
        /// This auto-property raises no change notice when it is set directly; AckEvent calls
        /// Refresh after setting it.
        /// </summary>
        public DateTime? UtcTimeAcknowledged { get; set; }
        public AlertType Type { get; set; }

        public string Sender { get; set; }

        /// <summary>
        /// Time alert was cleared or '--'. Format in local time zone.
        /// </summary>
        public string DisplayTimeCleared => UtcTimeCleared?.ToLocalTime().ToString("ddd, dd MMM yyyy HH:mm:ss zzz", CultureInfo.InvariantCulture) ?? "--";



        /// <summary>
        /// Shows "--" until acknowledged; otherwise an RFC1123-style string with the local offset.
        /// </summary>
        public string DisplayTimeAcknowledged => UtcTimeAcknowledged?.ToLocalTime().ToString("ddd, dd MMM yyyy HH:mm:ss zzz", CultureInfo.InvariantCulture) ?? "--";

        public bool IsCleared => UtcTimeCleared != null;
        
        public bool IsAcknowledged => UtcTimeAcknowledged != null;
        
        public void ClearEvent(DateTime utcTime)
        {
            UtcTimeCleared = utcTime;
            Refresh();
        }

        public void AckEvent(DateTime utcTime)
        {
            UtcTimeAcknowledged = utcTime;
            Refresh();
        }

        public override string ToString()
        {
            // An unacknowledged alert keeps a trailing space, e.g. event "Pump" once cleared gives
            // "Pump Cleared ".
            return $"{Event} { (IsCleared ? "Cleared" : "Triggered")} { (IsAcknowledged ? "Acknowledged" : string.Empty)}";
        }

        public string ToDisplayString()
        {
            return $"{Event} { (IsCleared ? "Cleared" : "Triggered")} { (IsAcknowledged ? "Acknowledged" : string.Empty)}";
        }
    }
}
