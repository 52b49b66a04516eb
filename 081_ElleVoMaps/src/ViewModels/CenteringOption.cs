namespace ElleVo.Maps.ViewModels
{
    /// <summary>
    /// Specifies the map centering mode.
    /// </summary>
    public enum CenteringOption
    {
        /// <summary>
        /// The map will not change location relative to the non-map content (fixed center).
        /// </summary>
        Fixed,

        /// <summary>
        /// The map center is anchored to a location.
        /// </summary>
        Follow,
        
        /// <summary>
        /// Map will self-center (ala an instant zoom).
        /// </summary>
        Center
    }
}
