namespace ElleVo.Simulation.Models
{
    /// <summary>
    /// Indicates how the target was determined
    /// </summary>
    public enum UsblTargetSimulationTypes
    {
        Absolute,
        Relative,
        /// <summary>
        /// Unknown is last here, unlike the usual zero-valued fallback, so a default value reads as
        /// Absolute.
        /// </summary>
        Unknown
    };
}
