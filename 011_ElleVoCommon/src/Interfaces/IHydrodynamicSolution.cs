/*
 * A solution result given as X and Y coordinates, each of them a Length.
 */
using ElleVo.Common.Units;

namespace ElleVo.Common.Interfaces
{
    public interface IHydrodynamicSolution
    {
        Length CoordinateX { get; }
        Length CoordinateY { get; }
    }
}
