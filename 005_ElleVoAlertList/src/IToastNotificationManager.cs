using ElleVo.AppCore.Alerts.Models;

namespace ElleVo.AlertList
{
    /// <summary>
    /// Shows an incoming alert as a toast window over the program.
    /// </summary>
    public interface IToastNotificationManager
    {
        void ShowToast(IAlertEvent alertEvent);
        void ClearAllToasts();
    }
}
