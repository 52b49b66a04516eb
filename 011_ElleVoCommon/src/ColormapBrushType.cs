namespace ElleVo.Common
{
    /// <summary>
    /// Colour maps that ColormapBrush can build, in the order ColormapBrushTypeOptions lists them.
    /// </summary>
    public enum ColormapBrushType
    {
        Spring,
        Summer,
        Autumn,
        Winter,
        Gray,
        Jet,
        Hot,
        Cool,
        Red,
        Aqua,
        Blue,
        Orange,
        Yellow,
        Sand,
        Viridis,
        BlackBodyExtended
    }
}
