namespace ElleVo.IO.ConfigurableOutput
{
    /// <summary>
    /// The job of a queued work item of the output's sender loop.
    /// </summary>
    internal enum WorkAction
    {
        Broadcast
    }
}
