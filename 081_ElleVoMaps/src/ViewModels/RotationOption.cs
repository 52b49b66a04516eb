namespace ElleVo.Maps.ViewModels
{
    /// <summary>
    /// Specifies the map orientation mode.
    /// </summary>
    public enum RotationOption
    {
        /// <summary>
        /// Map orientation will be paralleled to the north pole (fixed heading).
        /// </summary>
        Fixed,

        /// <summary>
        /// Map orientation will follow the specified station.
        /// </summary>
        Follow
    }
}
