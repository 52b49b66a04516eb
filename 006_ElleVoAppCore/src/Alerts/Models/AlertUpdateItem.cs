/*
 * Pairs an alert with the action that happened to it; IAlertService observers receive these as
 * update items.
 */
namespace ElleVo.AppCore.Alerts.Models
{
    public struct AlertUpdateItem
    {
        public AlertUpdateItem(IAlertEvent alertEvent, AlertEventAction action)
        {
            AlertEvent = alertEvent;
            Action = action;
        }

        public IAlertEvent AlertEvent { get; }
        public AlertEventAction Action { get; }
    }
}
