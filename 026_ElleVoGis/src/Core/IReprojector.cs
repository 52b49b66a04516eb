/*
 * Defines the contract for converting coordinates, singly or as arrays, from a source to a target
 * reference system id.
 */
using NetTopologySuite.Geometries;

namespace ElleVo.Gis.Core
{
    interface IReprojector
    {
        int SourceCrsId { get; }
        int TargetCrsId { get; }

        Coordinate Reproject(Coordinate coordinate);
        Coordinate[] Reproject(Coordinate[] c);
    }
}
