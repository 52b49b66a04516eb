/*
 * Immutable triple of single-precision coordinates, which TerrainTile uses for mesh points and for
 * normals.
 */
using System.Diagnostics;

namespace ElleVo.Maps3DX.Data.Terrains
{
    [DebuggerDisplay("{X},{Y},{Z}")]
    public readonly struct TerrainTileVertex
    {
        public TerrainTileVertex(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float X { get; }
        public float Y { get; }
        public float Z { get; }
    }
}
