using Caliburn.Micro;
using ElleVo.AppCore.Alerts.Models;

namespace ElleVo.AlertList.ViewModels
{
    /// <summary>
    /// One toast window's content: the latest alert handed to it. A newer alert replaces the shown
    /// one instead of opening a second toast.
    /// </summary>
    public class ToastNotificationViewModel : Screen
    {
        private IAlertEvent alertEvent;

        public ToastNotificationViewModel(IAlertEvent alertEvent)
        {
            this.alertEvent = alertEvent;
            DisplayName = "Alert";
        }

        public IAlertEvent AlertEvent => alertEvent;

        public void UpdateAlertEvent(IAlertEvent alertEvent)
        {
            this.alertEvent = alertEvent;
            NotifyOfPropertyChange(nameof(AlertEvent));
        }

        /// <summary>
        /// Closes the toast window; its deactivation lets the manager open a new toast for the
        /// next alert.
        /// </summary>
        public void Close()
        {
            TryClose();
        }
    }
}
