namespace ElleVo.Common.Sql
{
    /// <summary>
    /// Extension form of SqlHelpers.EnsureValidDbName, so a name can be made valid in place.
    /// </summary>
    public static class EnsureValidDbNameExtensions
    {
        /// <summary>
        /// Returns the name as SqlHelpers.EnsureValidDbName makes it valid for a database.
        /// </summary>
        public static string EnsureValidDbName(this string dbName)
        {
            return SqlHelpers.EnsureValidDbName(dbName);
        }
    }
}
