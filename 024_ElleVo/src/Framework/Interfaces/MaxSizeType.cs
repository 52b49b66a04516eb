namespace ElleVo.Framework
{
    /// <summary>
    /// How <see cref="DialogSettings"/> reads its maximum size: as pixels, or as a percentage of the
    /// owner window.
    /// </summary>
    public enum MaxSizeType
    {
        None,
        Fixed,
        PercentOfOwner,
    }
}
