namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// Where an observation data provider takes its value from.
    /// </summary>
    public enum ObservationDataProviderSourceType
    {
        None,

        /// <summary>
        /// The name that some configuration screens use for None: no data source.
        /// </summary>
        NoData = None,
        Observation,
        Constant
    }
}
