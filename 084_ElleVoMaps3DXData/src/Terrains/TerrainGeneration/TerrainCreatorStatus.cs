namespace ElleVo.Maps3DX.Data.Terrains.TerrainGeneration
{
    /// <summary>
    /// Status of terrain creation.
    /// </summary>
    public enum TerrainCreatorStatus
    {
        /// <summary>
        /// NotStarted is the default value of this enum, since it is zero.
        /// </summary>
        NotStarted,
        Running,
        Cancelled,
        FinishedSuccessfully,
        FinishedWithError
    }
}
