namespace ElleVo.Common
{
    /// <summary>
    /// The program-wide security switches. While HidePosition is set, every display of an absolute
    /// position (coordinates, eastings and northings, position strings) shows
    /// HiddenPositionDisplayString instead of the value.
    /// </summary>
    public static class SecurityViewModel
    {
        /// <summary>
        /// Whether positions are to be hidden from the user; off unless security turns it on.
        /// </summary>
        public static bool HidePosition { get; set; }

        /// <summary>
        /// What is shown in place of a hidden position.
        /// </summary>
        public static string HiddenPositionDisplayString => "●●●●●●●●";
    }
}
