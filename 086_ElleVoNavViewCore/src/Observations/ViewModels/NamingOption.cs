namespace ElleVo.NavViewCore.Observations.ViewModels
{
    /// <summary>
    /// How new items are named.
    /// </summary>
    public enum NamingOption
    {
        DataSourceName = 0,
        AlphabeticalSequence = 1,
    }
}
