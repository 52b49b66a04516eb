/*
 * Immutable description of one child sub-tile kept inside a TerrainTile: whether it exists, its
 * center and size, and its error value. TerrainTile holds four of them and serializes each in
 * field order.
 */
using System.Windows.Media.Media3D;

namespace ElleVo.Maps3DX.Data.Terrains
{
    public class TerrainSubTileInfo
    {
        public TerrainSubTileInfo(
            bool exists,
            Point3D tileCenter,
            Size3D tileSize,
            float maxTriangulationElevationError)
        {
            Exists = exists;
            TileCenter = tileCenter;
            TileSize = tileSize;
            MaxTriangulationElevationError= maxTriangulationElevationError;
        }

        public bool Exists { get; }
        public Point3D TileCenter { get; }
        public Size3D TileSize { get; }
        public float MaxTriangulationElevationError { get; }
    }
}
