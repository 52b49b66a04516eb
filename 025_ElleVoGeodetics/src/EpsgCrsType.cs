namespace ElleVo.Geodetics
{
    /// <summary>
    /// Special values compared with the integer CrsCode of coordinates.
    /// </summary>
    public static class EpsgCrsType
    {
        /// <summary>
        /// A coordinate with CrsCode 0 names no coordinate reference system.
        /// </summary>
        public const int None = 0;
    }
}
