namespace ElleVo.Video.ViewModels
{

    /// <summary>
    /// Defines the two states of a mask.
    /// </summary>
    internal enum MaskState
    {
        /// <summary>
        /// The user is currently drawing the perimeter.
        /// </summary>
        Draw,

        /// <summary>
        /// The user has completed drawing the perimeter.
        /// </summary>
        Complete

    }
}
