namespace ElleVo.AdcpProfiler.Models.Primitives
{
    /// <summary>
    /// Total count plus the requested subset.
    /// </summary>
    public class ProfilesListInfo
    {
        public int TotalNumberOfProfiles { get; set; }

        public ProfileInfo[] RequestedProfiles { get; set; }
    }
}
