namespace ElleVo.NavViewCore.Observations.ViewModels
{
    /// <summary>
    /// How new items are named.
    /// </summary>
    public enum NamingOption
    {
        DataSourceName = 0,
        /// <summary>
        /// A name usable as a variable in an expression (V1, V2, ...).
        /// </summary>
        Variable = 2,
        /// <summary>
        /// The data source's full name with the property.
        /// </summary>
        FullyQualified = 3,
    }
}
