namespace ElleVo.LeastSquares.Models
{
    /// <summary>
    /// The station quantity that an observation acts on. Only X, Y and Z map to an unknown of the
    /// adjustment; the geodetic quantities have no column in the normal equations.
    /// </summary>
    public enum StationCoord
    {
        Height,
        North,
        East,
        Latitude,
        Longitude,
        X,
        Y,
        Z
    }
}
