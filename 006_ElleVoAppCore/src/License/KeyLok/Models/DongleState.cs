namespace ElleVo.AppCore.License.KeyLok.Models
{
    /// <summary>
    /// Dongle state as seen by the app; Unknown is the default value zero.
    /// </summary>
    enum DongleState
    {
        /// <summary>
        /// Unknown dongle state.
        /// </summary>
        Unknown,

        /// <summary>
        /// Dongle not present.
        /// </summary>
        NotPresent,

        /// <summary>
        /// Dongle valid.
        /// </summary>
        Valid
    };
}
