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
        S7K,

        /// <summary>
        /// The name that the R2Sonic driver uses for R2Sonic data.
        /// </summary>
        RD = R2Sonic
    }
}
