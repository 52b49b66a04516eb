namespace ElleVo.Common.Interfaces
{
    /// <summary>
    /// Special case mainly for processing views. The strategy has to determine
    /// if it is empty. Made this serializable.
    /// </summary>
    public enum OperationCategory
    {
        /// <summary>
        /// Setup is 0 and the default; None is last.
        /// </summary>
        Setup,
        Collect,
        View,
        Calculate,
        Report,
        ItemView,
        None
    }
}
