namespace ElleVo.AdcpProfiler.Models.Primitives
{
    /// <summary>
    /// Horizontal velocity components.
    /// </summary>
    public class Velocity
    {
        public double East { get; set; }

        public double North { get; set; }
    }
}
