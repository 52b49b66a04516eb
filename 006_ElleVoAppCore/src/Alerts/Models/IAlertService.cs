/*
 * Holds alerts by Id and pushes AlertUpdateItem changes to observers; SubscribeWithExisting also
 * hands back the existing alerts through an out array.
 */
using System;
using System.Collections.Generic;

namespace ElleVo.AppCore.Alerts.Models
{
    public interface IAlertService : IObservable<AlertUpdateItem>
    {
        bool IsEnabled { get; }
        IReadOnlyDictionary<Guid, IAlertEvent> Alerts { get; }
        IDisposable SubscribeWithExisting(IObserver<AlertUpdateItem> observer, out IAlertEvent[] existingAlerts);
        void AddAlert(IAlertEvent alertEvent);
        void Clear();
        void Cleanup();
    }
}
