namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// Which multibeam data format is decoded.
    /// </summary>
    public enum MultibeamProtocol
    {
        None,
        KongsbergEm,
        KongsbergAll,
        R2Sonic,
        S7K
    }
}
