using System;
using System.Linq;
using Caliburn.Micro;
using ElleVo.AppCore.Alerts.Models;
using ElleVo.Framework;
using ElleVo.Framework.Services;

namespace ElleVo.AlertList.ViewModels
{
    /// <summary>
    /// Tool listing the alert service's alerts: it starts from the alerts already held and follows
    /// the service's updates; the operator acknowledges alerts or clears the list.
    /// </summary>
    public class AlertListViewModel : Tool, IObserver<AlertUpdateItem>
    {
        private readonly IAlertService alertService;
        private IDisposable subscription;
        private IAlertEvent selectedAlert;

        public AlertListViewModel(IAlertService alertService)
        {
            this.alertService = alertService;
            DisplayName = "Alerts";
            Alerts = new BindableCollection<IAlertEvent>();
        }

        public override PaneLocation PreferredLocation => PaneLocation.Bottom;

        /// <summary>
        /// Newest first.
        /// </summary>
        public BindableCollection<IAlertEvent> Alerts { get; }

        public IAlertEvent SelectedAlert
        {
            get { return selectedAlert; }
            set
            {
                selectedAlert = value;
                NotifyOfPropertyChange(() => SelectedAlert);
                NotifyOfPropertyChange(() => CanAcknowledge);
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            subscription = alertService.SubscribeWithExisting(this, out IAlertEvent[] existingAlerts);
            // An alert added between the snapshot and the subscription arrives twice; Add skips
            // the repeat.
            foreach (var alert in existingAlerts.OrderBy(s => s.UtcTime))
                Add(alert);
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            if (close)
            {
                subscription?.Dispose();
                subscription = null;
            }
        }

        public bool CanAcknowledge => SelectedAlert != null && !SelectedAlert.IsAcknowledged;

        public void Acknowledge()
        {
            if (!CanAcknowledge)
                return;
            SelectedAlert.AckEvent(DateTime.UtcNow);
            NotifyOfPropertyChange(() => CanAcknowledge);
        }

        public void AcknowledgeAll()
        {
            var now = DateTime.UtcNow;
            foreach (var alert in Alerts.Where(s => !s.IsAcknowledged).ToList())
                alert.AckEvent(now);
            NotifyOfPropertyChange(() => CanAcknowledge);
        }

        /// <summary>
        /// Empties the service as well as the list, since the service publishes no removals when
        /// it is cleared.
        /// </summary>
        public void Clear()
        {
            alertService.Clear();
            Alerts.Clear();
            SelectedAlert = null;
        }

        private void Add(IAlertEvent alert)
        {
            // A sender re-adds the same alert (same Id) when it clears it; the row already shown
            // follows its change notifications.
            if (Alerts.Any(s => s.Id == alert.Id))
                return;
            Alerts.Insert(0, alert);
        }

        private void Remove(IAlertEvent alert)
        {
            var shown = Alerts.FirstOrDefault(s => s.Id == alert.Id);
            if (shown == null)
                return;
            Alerts.Remove(shown);
            if (SelectedAlert == shown)
                SelectedAlert = null;
        }

        public void OnNext(AlertUpdateItem value)
        {
            // Alerts are published on the sender's thread; the list is bound to the view.
            Execute.OnUIThread(() =>
            {
                if (value.Action == AlertEventAction.Added)
                    Add(value.AlertEvent);
                else if (value.Action == AlertEventAction.Removed)
                    Remove(value.AlertEvent);
            });
        }

        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }
    }
}
