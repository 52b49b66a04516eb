namespace ElleVo.IO.ConfigurableOutput.Models
{
    /// <summary>
    /// Which grid components a position field writes, and in which order.
    /// </summary>
    public enum NorthEastOrder
    {
        NorthEast,
        EastNorth,
        North,
        East
    }
}
