/*
 * Queryable DTM that also gives a priority, an enabled flag, elevation lookup and a bounds check
 * for a Coordinate.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;

namespace ElleVo.NavViewCore.DTM.Tiles3D {
    public interface IQueryableTileSet : IQueryableDtm {

        int Priority { get; }

        bool Enabled { get; }

        Length QueryElevation(Coordinate location);
        bool IsInBounds(Coordinate location);
    }
}
