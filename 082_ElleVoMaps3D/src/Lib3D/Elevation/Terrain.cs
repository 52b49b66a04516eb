/*
 * Builds one triangle mesh of a height grid whose level of detail changes with distance from the
 * camera. Tiles form a quadtree under RootTile. UpdateVisibility first marks each tile model as
 * drawn or hidden and writes, for every leaf position, the level of the tile that covers it into
 * visibilityMap. Triangulate then walks the drawn tiles and shares vertices on tile borders
 * through caches keyed by grid coordinates. Where the tile across an edge is drawn at a finer
 * level, StitchTriangle fans that edge into smaller triangles. The points, indices and border
 * caches are scratch state for a single call and are cleared after each mesh is built, so calls
 * must not overlap.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using ElleVo.Common;
using ElleVo.Geodetics;
using ElleVo.Maps3D.Lib3D.Core;
using ElleVo.NavViewCore.DTM;

namespace ElleVo.Maps3D.Lib3D.Elevation
{
    public class Terrain
    {
        /// <summary>
        /// These three fields are set at the start of UpdateVisibilityAndTriangulate and read by
        /// the visibility and triangulation passes it runs.
        /// </summary>
        private Point3D cameraPosition;
        private Frustum frustum;
        private Vector3D triangulationOffset;
        /// <summary>
        /// Indexed [leaf tile Y][leaf tile X]; holds the level of the drawn or culled tile covering
        /// that leaf, so a value above an edge's level means the neighbour there is finer.
        /// </summary>
        private readonly int[][] visibilityMap;
        /// <summary>
        /// One lazily allocated array per horizontal tile-border line (grid y a multiple of
        /// TileSize), mapping grid x to an index in points, with -1 for not yet added;
        /// LastLevelTileCount+1 lines include the far edge.
        /// </summary>
        private readonly int[][] horizontalBorderPointIds;
        /// <summary>
        /// Vertical counterpart of horizontalBorderPointIds: keyed by the x border line and indexed
        /// by grid y.
        /// </summary>
        private readonly int[][] verticalBorderPointIds;

        public Terrain(string gridFile, IVerticalCrs verticalCrs, double verticalOffset)
            : this(gridFile, null, null, verticalCrs, verticalOffset)
        {
        }

        public Terrain(PackedGrid grid, IVerticalCrs verticalCrs)
            : this(null, null, grid, verticalCrs)
        {
        }

        /// <summary>
        /// Reuses the given tile tree and its terrain's grid; Clone uses this, so a clone shares
        /// tiles but has its own visibility map and scratch buffers.
        /// </summary>
        public Terrain(Tile rootTile, IVerticalCrs verticalCrs)
            : this(null, rootTile, null, verticalCrs)
        {
        }

        /// <summary>
        /// Scratch buffers filled during Triangulate and emptied in its finally block.
        /// </summary>
        private readonly List<Point3D> points = new List<Point3D>();
        private readonly List<int> triangleIndices = new List<int>();

        private Terrain(string gridFile, Tile rootTile, PackedGrid grid, IVerticalCrs verticalCrs, double gridVerticalOffset = 0.0)
        {
            VerticalCrs = verticalCrs;
            TileSize = 32;
            // Grid precedence: the root tile's terrain grid first, then the given grid, and only
            // then one loaded from the file.
            Grid = rootTile == null ? grid ?? new PackedGrid(gridFile, verticalCrs, gridVerticalOffset) : rootTile.Terrain.Grid;
            // Levels becomes the smallest count for which TileSize << Levels reaches the larger
            // grid dimension, plus one. For example, with 100×60 cells, 32 and 64 are below 100
            // and 128 is not, so Levels is 2 and then 3, LastLevelTileCount is 8 and
            // LastLevelPointCount is 256.
            while (TileSize << Levels < System.Math.Max(Grid.CellCountX, Grid.CellCountY))
            {
                Levels++;
            }
            Levels++;
            LastLevelTileCount = 1 << Levels;
            LastLevelPointCount = LastLevelTileCount*TileSize;
            RootTile = rootTile ?? new Tile(this, 0, 0, 0);
            RootTileModel = new TileModel(RootTile) {IsVisible = true};
            visibilityMap = Utilities.NewJuggedArray(LastLevelTileCount, LastLevelTileCount, 0);
            horizontalBorderPointIds = new int[LastLevelTileCount+1][];
            verticalBorderPointIds = new int[LastLevelTileCount+1][];
        }

        public Terrain Clone()
        {
            return new Terrain(RootTile, VerticalCrs);
        }

        public PackedGrid Grid { get; private set; }
        public Tile RootTile { get; private set; }
        public TileModel RootTileModel { get; private set; }
        public IVerticalCrs VerticalCrs { get; private set; }
        public int TileSize { get; private set; }
        public int Levels { get; private set; }
        public int LastLevelTileCount { get; private set; }
        public int LastLevelPointCount { get; private set; }
        
        /// <summary>
        /// x and y are grid indices; Z is the grid height, and a NaN Z marks missing data, which
        /// the triangulation steps skip.
        /// </summary>
        public Point3D this[int x, int y]
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get { return new Point3D(Grid.MinX + x*Grid.CellSizeX, Grid.MinY + y*Grid.CellSizeY, Grid[x, y]); }
        }

        /// <summary>
        /// outputOrigin is subtracted from every emitted vertex, so mesh coordinates are relative
        /// to it. Visibility must run first because triangulation reads IsVisible and
        /// visibilityMap.
        /// </summary>
        public Mesh UpdateVisibilityAndTriangulate(Point3D cameraPosition, Frustum frustum, Point3D outputOrigin)
        {
            this.cameraPosition = cameraPosition;
            this.frustum = frustum;
            triangulationOffset = -outputOrigin.ToVector3D();
            UpdateVisibility(RootTileModel, -1);
            return Triangulate();
        }

        /// <summary>
        /// visibleParentLevel is -1 while no ancestor has been chosen to draw; once it is set,
        /// every descendant is hidden and passes that level down into visibilityMap.
        /// </summary>
        private void UpdateVisibility(TileModel tileModel, int visibleParentLevel)
        {
            var tile = tileModel.Tile;
            if (visibleParentLevel >= 0)
            {
                 tileModel.IsVisible = false;
            } else if (double.IsNaN(tile.BoundingBox.MinZ))
            {
                tileModel.IsVisible = true;
                visibleParentLevel = tile.Level;
            } else if (!tileModel.HasChildren)
            {
                tileModel.IsVisible = true;
                visibleParentLevel = tile.Level;
            }
            else if (!frustum.Intersects(tile.BoundingBox))
            {
                // Culled tiles are hidden but still set visibleParentLevel, so their leaves record
                // this level and nothing below is drawn.
                tileModel.IsVisible = false;
                visibleParentLevel = tile.Level;
            }
            else
            {
                // A tile is refined when the camera lies within three tile widths of its box; a
                // tile 100 units wide is drawn whole only when the camera is more than 300 units
                // away.
                var distance = cameraPosition.DistanceTo(tileModel.Tile.BoundingBox);
                var tileDiameter = tileModel.Tile.BoundingBox.MaxX - tileModel.Tile.BoundingBox.MinX;
                tileDiameter *= 3; // 2-times the tile diameter seems to cause cracks between upper-level tiles with low-level tiles.
                if (distance > tileDiameter)
                {
                    tileModel.IsVisible = true;
                    visibleParentLevel = tile.Level;
                }
                else
                {
                    tileModel.IsVisible = false;
                }
            }
            // Every leaf stores a level of at least 0 here, because each path that reaches a leaf
            // with -1 sets the level to the leaf's own.
            if (!tileModel.HasChildren)
            {
                visibilityMap[tileModel.Tile.Y][tileModel.Tile.X] = visibleParentLevel;
            } else
            {
                foreach (var childTileModel in tileModel)
                {
                    UpdateVisibility(childTileModel, visibleParentLevel);
                }
            }
        }

        private Mesh Triangulate()
        {
            try
            {
                Triangulate(RootTileModel);
                var texturePositions = new PointCollection(points.Count);
                foreach (var point in points)
                {
                    // Texture coordinates are the X and negated Y of the offset vertex positions.
                    texturePositions.Add(new System.Windows.Point(point.X, -point.Y));
                }
                texturePositions.Freeze();
                return new Mesh(new Point3DCollection(points), new Int32Collection(triangleIndices), null, null, null)
                {
                    TextureCoordinates = texturePositions
                };
            }
            finally
            {
                // The finally block resets the scratch state even when building the mesh throws,
                // so the next call starts empty.
                points.Clear();
                triangleIndices.Clear();
                for (int i = 0; i < horizontalBorderPointIds.Length; i++)
                {
                    horizontalBorderPointIds[i] = null;
                    verticalBorderPointIds[i] = null;
                }
            }
        }

        private void Triangulate(TileModel tileModel)
        {
            // Hidden tiles hand the work to their children; hidden leaves add nothing.
            if (!tileModel.IsVisible)
            {
                foreach (var childTileModel in tileModel)
                {
                    Triangulate(childTileModel);
                }
                return;
            }

            var tile = tileModel.Tile;
            var tileSize = tile.Terrain.TileSize;
            // shift converts tile-local coordinates into grid indices. With Levels 3, a level-0
            // tile has shift 2, so its local x 1 is grid x 4; leaf tiles have shift 0.
            var shift = Levels - tile.Level - 1;
            // In pointIds, -1 marks a vertex that is missing.
            var pointIds = Utilities.NewJuggedArray(tileSize+1, tileSize+1, -1);
            for (var y = 0; y <= tileSize; y++)
            {
                for (var x = 0; x <= tileSize; x++)
                {
                    // Border vertices come from the shared cache, so neighbouring tiles, even at
                    // other levels, reuse the same vertex index.
                    if (x % TileSize == 0 || y % TileSize == 0)
                    {
                        pointIds[y][x] = GetBorderPointId((tile.X*TileSize + x) << shift,
                            (tile.Y*TileSize + y) << shift);
                        continue;
                    }
                    // Interior vertices are read through the tile's own local indexer and are
                    // never shared.
                    var point = tile[x, y];
                    if (double.IsNaN(point.Z))
                    {
                        continue;
                    }
                    pointIds[y][x] = points.Count;
                    points.Add(point + triangulationOffset);
                }
            }
            for (var y = 0; y < tileSize; y++)
            {
                for (var x = 0; x < tileSize; x++)
                {
                    // Check each pixel for which kind of triangles to add
                    var id8 = pointIds[y][x];
                    var id9 = pointIds[y][x + 1];
                    var id11 = pointIds[y + 1][x];
                    var id12 = pointIds[y + 1][x + 1];
                    // Both triangles share the id9–id11 diagonal; without it neither can be
                    // formed.
                    if (id9 < 0 || id11 < 0)
                    {
                        continue;
                    }
                    var upperTriangle = id8 >= 0;
                    var lowerTriangle = id12 >= 0;
                    // When a complete cell touches the tile edge, the triangle on that edge is
                    // replaced by a fan from its opposite vertex. Corner cells replace both
                    // triangles, each stitched along one edge. Cells missing one triangle keep
                    // their plain triangles.
                    if (upperTriangle && lowerTriangle)
                    {
                        // At x == 0 the upper triangle's left edge, id8–id11, is fanned from id9
                        // toward the neighbour at offset (-1, 0).
                        if (x == 0)
                        {
                            if (y == 0)
                            {
                                StitchTriangle(tile.Level, id12, (tile.X*TileSize + x) << shift, (tile.Y*TileSize + y + 1) << shift,
                                    (tile.X*TileSize + x) << shift, (tile.Y*TileSize + y) << shift, -1, 0);
                                StitchTriangle(tile.Level, id12, (tile.X*TileSize) << shift, (tile.Y*TileSize + y) << shift,
                                    (tile.X*TileSize + 1) << shift, (tile.Y*TileSize + y) << shift, 0, -1);
                                upperTriangle = false;
                                lowerTriangle = false;
                            }
                            else if (y == TileSize - 1)
                            {
                                StitchTriangle(tile.Level, id9, (tile.X*TileSize + x) << shift, (tile.Y*TileSize + y + 1) << shift,
                                    (tile.X*TileSize + x) << shift, (tile.Y*TileSize + y) << shift, -1, 0);
                                StitchTriangle(tile.Level, id9, (tile.X*TileSize + x + 1) << shift, (tile.Y*TileSize + y + 1) << shift,
                                    (tile.X*TileSize + x) << shift, (tile.Y*TileSize + y + 1) << shift, 0, 1);
                                upperTriangle = false;
                                lowerTriangle = false;
                            }
                            else
                            {
                                StitchTriangle(tile.Level, id9, (tile.X*TileSize + x) << shift, (tile.Y*TileSize + y + 1) << shift,
                                    (tile.X*TileSize + x) << shift, (tile.Y*TileSize + y) << shift, -1, 0);
                                upperTriangle = false;
                            }
                        }
                        else if (x == TileSize - 1)
                        {
                            if (y == 0)
                            {
                                StitchTriangle(tile.Level, id11, (tile.X*TileSize + x) << shift, (tile.Y*TileSize + y) << shift,
                                    (tile.X*TileSize + x + 1) << shift, (tile.Y*TileSize + y) << shift, 0, -1);
                                StitchTriangle(tile.Level, id11, (tile.X*TileSize + x + 1) << shift, (tile.Y*TileSize + y) << shift,
                                    (tile.X*TileSize + x + 1) << shift, (tile.Y*TileSize + y + 1) << shift, 1, 0);
                                upperTriangle = false;
                                lowerTriangle = false;
                            }
                            else if (y == TileSize - 1)
                            {
                                StitchTriangle(tile.Level, id8, (tile.X*TileSize + x + 1) << shift, (tile.Y*TileSize + y) << shift,
                                    (tile.X*TileSize + x + 1) << shift, (tile.Y*TileSize + y + 1) << shift, 1, 0);
                                StitchTriangle(tile.Level, id8, (tile.X*TileSize + x + 1) << shift, (tile.Y*TileSize + y + 1) << shift,
                                    (tile.X*TileSize + x) << shift, (tile.Y*TileSize + y + 1) << shift, 0, 1);
                                upperTriangle = false;
                                lowerTriangle = false;
                            }
                            else
                            {
                                StitchTriangle(tile.Level, id11, (tile.X*TileSize + x + 1) << shift, (tile.Y*TileSize + y) << shift,
                                    (tile.X*TileSize + x + 1) << shift, (tile.Y*TileSize + y + 1) << shift, 1, 0);
                                lowerTriangle = false;
                            }
                        }
                        else if (y == 0)
                        {
                            StitchTriangle(tile.Level, id11, (tile.X*TileSize + x) << shift, (tile.Y*TileSize + y) << shift,
                                (tile.X*TileSize + x + 1) << shift, (tile.Y*TileSize + y) << shift, 0, -1);
                            upperTriangle = false;
                        }
                        else if (y == TileSize - 1)
                        {
                            StitchTriangle(tile.Level, id9, (tile.X*TileSize + x + 1) << shift, (tile.Y*TileSize + y + 1) << shift,
                                (tile.X*TileSize + x) << shift, (tile.Y*TileSize + y + 1) << shift, 0, 1);
                            lowerTriangle = false;
                        }
                    }
                    if (upperTriangle)
                    {
                        triangleIndices.Add(id8);
                        triangleIndices.Add(id9);
                        triangleIndices.Add(id11);
                    }
                    if (lowerTriangle)
                    {
                        triangleIndices.Add(id9);
                        triangleIndices.Add(id12);
                        triangleIndices.Add(id11);
                    }
                }
            }
        }

        /// <summary>
        /// The edge endpoints are grid coordinates, and the neighbour offset points to the tile
        /// across the edge. While that neighbour's recorded level is finer than currentLevel, the
        /// edge is split at its midpoint and each half recurses one level deeper, all halves
        /// sharing fixedPointIndex.
        /// </summary>
        private void StitchTriangle(int currentLevel, int fixedPointIndex, int changingX1, int changingY1, int changingX2, int changingY2, int neighborOffsetX, int neighborOffsetY)
        {
            // No split happens when the neighbour would lie outside the map or the edge spans a
            // single grid step. For example, an edge at x = 0 with offset -1 gives -1, so it is
            // emitted as one triangle.
            if (System.Math.Min(changingX1, changingX2) + neighborOffsetX >= 0 && System.Math.Max(changingX1, changingX2) + neighborOffsetX < LastLevelPointCount &&
                System.Math.Min(changingY1, changingY2) + neighborOffsetY >= 0 && System.Math.Max(changingY1, changingY2) + neighborOffsetY < LastLevelPointCount &&
                System.Math.Abs(changingX1 - changingX2) != 1 && System.Math.Abs(changingY2 - changingY1) != 1)
            {
                var middleX = (changingX1 + changingX2)/2;
                var middleY = (changingY1 + changingY2)/2;
                // middle/TileSize gives a leaf tile index; the edge from (64,96) to (64,128) with
                // offset (-1,0) reads visibilityMap[3][1].
                var neighborIsVisible = visibilityMap[middleY/TileSize + neighborOffsetY][middleX/TileSize + neighborOffsetX] <= currentLevel;
                if (!neighborIsVisible)
                {
                    StitchTriangle(currentLevel+1, fixedPointIndex, changingX1, changingY1, middleX, middleY, neighborOffsetX, neighborOffsetY);
                    StitchTriangle(currentLevel+1, fixedPointIndex, middleX, middleY, changingX2, changingY2, neighborOffsetX, neighborOffsetY);
                    return;
                }
            }
            // The triangle is dropped if either edge endpoint is missing.
            var id9 = GetBorderPointId(changingX1, changingY1);
            if (id9 < 0)
            {
                return;
            }
            var id11 = GetBorderPointId(changingX2, changingY2);
            if (id11 < 0)
            {
                return;
            }
            triangleIndices.Add(fixedPointIndex);
            triangleIndices.Add(id9);
            triangleIndices.Add(id11);
        }

        private int GetBorderPointId(int x, int y)
        {
            // Horizontal lines are checked first, so a point lying on both kinds of border line
            // always resolves through horizontal cache, giving it a single index.
            if (y % TileSize == 0)
            {
                var dy = y/TileSize;
                if (horizontalBorderPointIds[dy] == null)
                {
                    horizontalBorderPointIds[dy] = Enumerable.Repeat(-1, LastLevelPointCount).ToArray();
                }
                var id = horizontalBorderPointIds[dy][x];
                if (id < 0)
                {
                    var point = this[x, y];
                    if (double.IsNaN(point.Z))
                    {
                        // Missing points return -1 without being cached, so they are read again on
                        // each lookup.
                        return -1;
                    }
                    id = points.Count;
                    horizontalBorderPointIds[dy][x] = id;
                    points.Add(point + triangulationOffset);
                }
                return id;
            }
            if (x % TileSize == 0)
            {
                var dx = x/TileSize;
                if (verticalBorderPointIds[dx] == null)
                {
                    verticalBorderPointIds[dx] = Enumerable.Repeat(-1, LastLevelPointCount).ToArray();
                }
                var id = verticalBorderPointIds[dx][y];
                if (id < 0)
                {
                    var point = this[x, y];
                    if (double.IsNaN(point.Z))
                    {
                        return -1;
                    }
                    id = points.Count;
                    verticalBorderPointIds[dx][y] = id;
                    points.Add(point + triangulationOffset);
                }
                return id;
            }
            // Coordinates on neither kind of border line are rejected.
            throw new System.ArgumentException();
        }
    }
}
