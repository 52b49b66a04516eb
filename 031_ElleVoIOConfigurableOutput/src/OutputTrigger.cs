namespace ElleVo.IO.ConfigurableOutput
{
    /// <summary>
    /// What makes the output send its strings: nothing, a timer, or the arrival of an observation.
    /// </summary>
    public enum OutputTrigger
    {
        None,
        Periodic,
        Observation
    }
}
