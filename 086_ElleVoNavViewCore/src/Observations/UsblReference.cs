namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// What the USBL bearings are measured against.
    /// </summary>
    public enum UsblReference
    {
        Vessel, 
        GridNorth,
        TrueNorth
    }
}
