namespace ElleVo.AdcpProfiler.Models.Primitives
{
    /// <summary>
    /// Summary of one depth bin.
    /// </summary>
    public class Bin
    {
        public double Depth { get; set; }

        public int Count { get; set; }

        public double PercentRejected { get; set; }

        public Velocity AverageVelocity { get; set; }

        public Velocity VelocityStdDev { get; set; }
    }
}
