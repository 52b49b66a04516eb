namespace ElleVo.Common.Units
{
    /// <summary>
    /// EPSG unit of measure codes for time, as read by <see cref="Time.FromEpsgUom"/>; the same
    /// values as TimeUnits.EpsgUomSecond and TimeUnits.EpsgUomYear.
    /// </summary>
    public enum EpsgTimeUnit
    {
        Year = 1029,
        Second = 1040
    }
}
