namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// Where an observation data provider takes its value from.
    /// </summary>
    public enum ObservationDataProviderSourceType
    {
        None,
        Observation,
        Constant
    }
}
