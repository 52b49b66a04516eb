/*
 * Names the change an alert went through in an update notification.
 */
namespace ElleVo.AppCore.Alerts.Models
{
    public enum AlertEventAction
    {
        Added,
        Acknowledged,
        Cleared,
        Removed
    }
}
