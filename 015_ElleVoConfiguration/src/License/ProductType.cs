namespace ElleVo.Configuration.License
{
    /// <summary>
    /// The product an application presents itself as; the licence manager reads the matching
    /// product block of the licence for it.
    /// </summary>
    public enum ProductType
    {
        Nav,
        Rig,
        QC,
        DualRigStar,
        Gnss,
        Pems,
        Core,
        Client,
    }
}
