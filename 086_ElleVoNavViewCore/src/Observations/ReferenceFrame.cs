namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// The frame a measured quantity is expressed in.
    /// </summary>
    public enum ReferenceFrame
    {
        World,
        Body,
        Instrument
    }
}
