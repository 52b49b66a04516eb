/*
 * Fills in terrain elevation for points given by their X and Y in projected world space by walking
 * the tile quadtree from the root tile down and interpolating inside a mesh triangle of the
 * deepest tile that covers each point. The public entry points reset every Z to NaN, load the
 * level-0 tile at 0,0 when none is given, then start the recursive search. NaN marks a point as
 * still unresolved: children are searched before their parent, so a finer tile sets Z first and
 * coarser tiles only fill what remains. A point that no triangle covers keeps NaN.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Media3D;
using ElleVo.Maps3DX.Data;
using ElleVo.Maps3DX.Data.Terrains;
using HelixToolkit.Wpf.SharpDX;
namespace ElleVo.Maps3DX.Terrains
{
    /// <summary>
    /// Inputs/outputs are in projected world space (position within MapControl3DX).
    /// </summary>
    public static class TerrainElevationCalculations
    {
        /// <summary>
        /// Runs the synchronous search on the thread pool; the points array is changed in place, so
        /// its Z values are final only once the task completes.
        /// </summary>
        public static async Task PopulateElevationProjectedAsync(
            string terrainSource,
            TerrainTileData rootTile,
            Point3D[] points)
        {
            await Task.Run(() => PopulateElevationProjected(terrainSource, rootTile, points));
        }


        public static void PopulateElevationProjected(
            string terrainSource,
            Point3D[] points)
        {
            PopulateElevationProjected(terrainSource, null, points);
        }
        public static void PopulateElevationProjected(
            string terrainSource,
            TerrainTileData rootTile,
            Point3D[] points)
        {
            // The recursive search writes only points whose Z is NaN, so any Z the caller passed
            // in would otherwise block the lookup for that point.
            for (var i = 0; i < points.Length; i++)
                points[i].Z = double.NaN;

            // Without a given root, the level-0 tile at 0,0 is taken from the cache or downloaded
            // on this thread.
            if (rootTile == null)
                rootTile = TerrainTileDownloader.Instance.GetTileFromCacheOrDownloadImmediately(
                    TerrainUtilities.GetTileSource(terrainSource, 0, 0, 0));

            PopulateElevationProjectedInternal(
                terrainSource,
                rootTile,
                points);
        }
        public static double GetElevationProjected(
            string terrainSource,
            Point3D point)
        {
            return GetElevationProjected(terrainSource, null, point);
        }
        /// <summary>
        /// Wraps the point in a one-element array and returns its Z, which is NaN when no tile
        /// triangle covers the point.
        /// </summary>
        public static double GetElevationProjected(
            string terrainSource,
            TerrainTileData rootTile,
            Point3D point)
        {
            var pointList = new[] { point };
            PopulateElevationProjected(terrainSource, rootTile, pointList);
            return double.IsNaN(pointList.First().Z) ? double.NaN : pointList.First().Z;
        }


        private static void PopulateElevationProjectedInternal(
            string terrainSource,
            TerrainTileData tile,
            Point3D[] points)
        {
            // Stops descent into tiles that hold none of the points, which is what ends the
            // recursion for uncovered branches.
            if (!points.Any(tile.ContainsPoint))
                return;

            for (var subtileIndex = 0; subtileIndex < tile.SubTilesInfo.Count; subtileIndex++)
            {
                var subTile = tile.SubTilesInfo[subtileIndex];
                if (!subTile.Exists)
                    continue;

                var subTileLevel = tile.Level + 1;
                // Child coordinates double the parent's and add the local offset: a child of tile
                // level 3, x 5, y 2 with local index (1,0) is level 4, x 11, y 4.
                var subTileX = tile.TileX * 2 + TerrainTile.SubTileLocalIndexes[subtileIndex].Item1;
                var subTileY = tile.TileY * 2 + TerrainTile.SubTileLocalIndexes[subtileIndex].Item2;

                // Each existing subtile is fetched and searched at most once (break), and only if
                // an unresolved point lies in it; the recursive call gets the whole array, so it
                // resolves every point inside that subtile in one pass.
                foreach (var p in points.Where(p => double.IsNaN(p.Z)))
                    if (subTile.ContainsPoint(p))
                    {
                        var subTileData =
                            TerrainTileDownloader.Instance.GetTileFromCacheOrDownloadImmediately(
                                TerrainUtilities.GetTileSource(terrainSource, subTileLevel, subTileX, subTileY));
                        PopulateElevationProjectedInternal(
                            terrainSource,
                            subTileData,
                            points);
                        break;
                    }
            }

            // Fallback after all children: points still NaN inside this tile use this tile's own,
            // coarser mesh.
            for (var pointIndex = 0; pointIndex < points.Length; pointIndex++)
                if (double.IsNaN(points[pointIndex].Z) && tile.ContainsPoint(points[pointIndex]))
                {
                    var p = points[pointIndex];

                    // Triangles are index triples, and only those before
                    // SkirtFirstTriangleVertexIndex are tested.
                    for (var i = 0; i < tile.SkirtFirstTriangleVertexIndex; i += 3)
                    {
                        // Mesh positions are relative to the tile, so CoordinatesOffset moves them
                        // into projected world space.
                        var trianglePoint1 = Maps3DXDataUtilities.Add(tile.CoordinatesOffset,
                            tile.Positions[tile.TriangleIndices[i]].ToPoint3D());
                        var trianglePoint2 = Maps3DXDataUtilities.Add(tile.CoordinatesOffset,
                            tile.Positions[tile.TriangleIndices[i + 1]].ToPoint3D());
                        var trianglePoint3 = Maps3DXDataUtilities.Add(tile.CoordinatesOffset,
                            tile.Positions[tile.TriangleIndices[i + 2]].ToPoint3D());

                        // Areas use only X and Y: a point inside the triangle splits it into three
                        // sub-triangles whose areas add up to the whole, so any pair summing to
                        // more than the whole means the point lies outside.
                        var commonTriangleArea = CalculateTriangleArea(trianglePoint1, trianglePoint2, trianglePoint3);

                        // areas of the sub-triangles formed with the point
                        var p2P3Area = CalculateTriangleArea(p, trianglePoint2, trianglePoint3);
                        var p1P3Area = CalculateTriangleArea(trianglePoint1, p, trianglePoint3);
                        // The sub-areas are barycentric weights: for triangle (0,0),(2,0),(0,2) of
                        // area 2 and p=(0.5,0.5) they are 1, 0.5 and 0.5, so Z = 0.5·z1 + 0.25·z2
                        // + 0.25·z3.
                        var p1P2Area = CalculateTriangleArea(trianglePoint1, trianglePoint2, p);

                        // check whether the triangle contains the point at all
                        if (p2P3Area + p1P3Area > commonTriangleArea ||
                            p2P3Area + p1P2Area > commonTriangleArea ||
                            p1P3Area + p1P2Area > commonTriangleArea)
                            continue;

                        // good case, we found a triangle containing the point (at least most likely)
                        points[pointIndex].Z = (p2P3Area * trianglePoint1.Z +
                                                p1P3Area * trianglePoint2.Z +
                                                p1P2Area * trianglePoint3.Z) /
                                               commonTriangleArea;
                        // The first matching triangle in index order wins, which decides points
                        // lying on a shared edge.
                        break;
                    }
                }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private static bool TileContainsPoint(Point3D tileCenter, Size3D tileSize, Point3D point)
        {
            // Bounds are inclusive and Z is ignored, so a point on the border between two tiles
            // counts as inside both.
            return tileCenter.X - tileSize.X / 2 <= point.X && point.X <= tileCenter.X + tileSize.X / 2 &&
                   tileCenter.Y - tileSize.Y / 2 <= point.Y && point.Y <= tileCenter.Y + tileSize.Y / 2;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool ContainsPoint(this TerrainTileData tile, Point3D point)
        {
            return TileContainsPoint(tile.TileCenter, tile.TileSize, point);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private static bool ContainsPoint(this TerrainSubTileInfo subTile, Point3D point)
        {
            return TileContainsPoint(subTile.TileCenter, subTile.TileSize, point);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private static double CalculateTriangleArea(Point3D point1, Point3D point2, Point3D point3)
        {
            // Shoelace formula on X and Y; the absolute value makes the result independent of
            // vertex winding.
            return 0.5 * Math.Abs(point1.X * (point2.Y - point3.Y) +
                                  point2.X * (point3.Y - point1.Y) +
                                  point3.X * (point1.Y - point2.Y));
        }
    }
}
