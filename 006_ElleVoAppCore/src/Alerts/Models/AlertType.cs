namespace ElleVo.AppCore.Alerts.Models
{
    /// <summary>
    /// Severity of an alert, from Error down to Information.
    /// </summary>
    public enum AlertType
    {
        Error,
        Warning,
        Information,
        // What a watch region raises: none, a position inside it, a predicted position inside it.
        None,
        Entry,
        EntryPrediction
    }
}
