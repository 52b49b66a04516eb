/*
 * A uniquely named location given both geographically and in projected 2D coordinates, with an
 * elevation Length.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.Common.Interfaces
{
    public interface IUniqueLocation : IUniqueName
    {
        Geographic2D Geographic2D { get; }
        Projected2D Projected2D { get; }
        Length Elevation { get; }
    }
}
