/*
 * A uniquely named target, located by a geographic 2D position and an elevation Length.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.Common.Interfaces
{
    public interface ITarget : IUniqueName
    {
        Geographic2D TargetGeographic2D { get; }
        Length TargetElevation { get; }
    }
}
