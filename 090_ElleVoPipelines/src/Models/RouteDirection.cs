namespace ElleVo.Pipelines.Models
{
    /// <summary>
    /// The way a pipe tally is laid along its pipeline: with the stations rising (Forward) or
    /// falling (Reverse). The values are stored.
    /// </summary>
    public enum RouteDirection
    {
        Forward = 0,
        Reverse = 1
    }
}
