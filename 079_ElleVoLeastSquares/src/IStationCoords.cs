using ElleVo.Common.Units;

namespace ElleVo.LeastSquares
{
    /// <summary>
    /// The current (adjusted) coordinates of a station, as read by the observation equations.
    /// </summary>
    public interface IStationCoords
    {
        Length X { get; }

        Length Y { get; }

        Length Z { get; }
    }
}
