namespace ElleVo.AdcpProfiler.Models.Primitives
{
    /// <summary>
    /// Binned profile and overall filter rejection share.
    /// </summary>
    public class Profile
    {
        public Bin[] Bins { get; set; }

        public double PercentDiscardedByFilter { get; set; }
    }
}
