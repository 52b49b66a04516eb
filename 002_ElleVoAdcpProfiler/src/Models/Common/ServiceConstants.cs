namespace ElleVo.AdcpProfiler.Models.Common
{
    public static class ServiceConstants
    {
        /// <summary>
        /// Date/time format required as part of datasource 
        /// </summary>
        public const string ProfileFolderTimeFormat = "yyyyMMdd-HHmmss";

        /// <summary>
        /// Has five fractional digits, giving a resolution of ten microseconds.
        /// </summary>
        public const string DateTimeSerializationFull = "yyyy-MM-dd HH:mm:ss.fffff";

    }
}
