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
        Unknown,
        /// <summary>
        /// The name that SimulatedUsbl uses for an absolute (transponder) target, as Absolute.
        /// </summary>
        Transponder = Absolute
    };
}
