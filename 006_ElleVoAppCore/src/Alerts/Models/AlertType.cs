namespace ElleVo.AppCore.Alerts.Models
{
    /// <summary>
    /// Severity of an alert, from Error down to Information.
    /// </summary>
    public enum AlertType
    {
        Error,
        Warning,
        Information
    }
}
