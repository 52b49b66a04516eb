/*
 * Exposes an alert as read-only with change notification; through this interface only
 * acknowledgement can be triggered, by AckEvent with a UTC time.
 */
using System;
using System.ComponentModel;

namespace ElleVo.AppCore.Alerts.Models
{
    public interface IAlertEvent : INotifyPropertyChanged
    {
        Guid Id { get; }
        string Event { get; }
        DateTime UtcTime { get; }
        DateTime? UtcTimeCleared { get; }
        DateTime? UtcTimeAcknowledged { get; }
        AlertType Type { get; }
        bool IsAcknowledged { get; }
        bool IsCleared { get; }
        string Sender { get; }
        void AckEvent(DateTime utcTime);
    }
}
