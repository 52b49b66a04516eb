namespace ElleVo.Common.Coordinates
{
    /// <summary>
    /// Process-wide coordinate entry settings; the project preferences set them when loaded.
    /// </summary>
    public static class CoordinatePreferences
    {
        /// <summary>
        /// The form in which coordinates are entered and shown by default. Grid until the
        /// preferences set it.
        /// </summary>
        public static CoordinateEntryFormat DefaultCoordinateEntryFormat { get; set; }
    }
}
