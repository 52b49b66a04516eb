using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf.SharpDX;
using ElleVo.Maps3DX.Data.Terrains;

namespace ElleVo.Maps3DX.Terrains
{
    /// <summary>
    /// Provides data and display data about a terrain tile
    /// </summary>
    public class TerrainTileData
    {
        /// <summary>
        /// Initializes a new instance of the  TerrainTileData class
        /// </summary>
        /// <param name="rawTile">Raw terrain tile data</param>
        public TerrainTileData(TerrainTile rawTile)
        {
            // A new Guid is made for every instance, so two instances built from the same raw tile
            // never compare equal by Guid.
            Guid = Guid.NewGuid();
            Level = rawTile.Level;
            TileX = rawTile.TileX;
            TileY = rawTile.TileY;
            NumberOfSubTiles = rawTile.NumberOfSubTiles;
            TileCenter = rawTile.TileCenter;
            TileSize = rawTile.TileSize;
            CoordinatesOffset = rawTile.CoordinatesOffset;
            MaxTriangulationElevationError = rawTile.MaxTriangulationElevationError;
            // The sub-tile info collection is shared with the raw tile, not copied.
            SubTilesInfo = rawTile.SubTilesInfo;
            // Each point is copied into a SharpDX vector so the geometry can be handed straight to
            // the renderer; order is kept, so the indices in TriangleIndices still refer to the
            // same vertices.
            Positions = new Vector3Collection(rawTile.Points.Select(p => new SharpDX.Vector3(p.X, p.Y, p.Z)));
            TriangleIndices = new IntCollection(rawTile.TriangleVertices);
            // Normals are copied in the same order as the points, so the normal at position i
            // belongs to vertex i; a tile with fewer normals than points would leave some vertices
            // without one.
            Normals = new Vector3Collection(rawTile.Normals.Select(n => new SharpDX.Vector3(n.X, n.Y, n.Z)));
            // This wraps the raw tile's list without copying it, so later changes to that list
            // show through here.
            InputGridPoints = new ReadOnlyCollection<TerrainGridPoint>(rawTile.InputGridPoints);
            SkirtFirstTriangleVertexIndex = rawTile.SkirtFirstTriangleVertexIndex;
        }

        /// <summary>
        /// Gets GUID that uniquely identifies this terrain tile
        /// </summary>
        public Guid Guid { get; }

        /// <summary>
        /// Gets the LOD level where this tile belongs, where level 1 is for most detailed level. 
        /// </summary>
        public int Level { get; }
        /// <summary>
        /// X coordinate of the terrain tile
        /// </summary>
        public int TileX { get; }

        /// <summary>
        /// Y coordinate of the terrain tile
        /// </summary>
        public int TileY { get; }

        /// <summary>
        /// Gets the number of tiles that each tile on upper level it is made of. 
        /// Used to figure out how many tiles should be loaded when transitioning 
        /// between coarse tiles and more detailed versions of tiles. 
        /// </summary>
        public int NumberOfSubTiles { get; }

        /// <summary>
        /// Gets geographic coordinates of the terrain tile center
        /// </summary>
        public Point3D TileCenter { get; }

        /// <summary>
        /// Gets size of the tile in geographic coordinates
        /// </summary>
        public Size3D TileSize { get; }

        /// <summary>
        /// Terrain tile point coordinates can be too big and created visual errors due to floating point calculations issues.
        /// Therefore tile coordinates offset were introduced to used for vertex positions and the actual offset
        /// is stored in this property
        /// </summary>
        public Point3D CoordinatesOffset { get; }

        /// <summary>
        /// Gets the maximum elevation error that was allowed when terrain tile was triangulated
        /// </summary>
        public float MaxTriangulationElevationError { get; }

        /// <summary>
        /// Gets the information on all possible sub-tiles on one level up
        /// </summary>
        public ReadOnlyCollection<TerrainSubTileInfo> SubTilesInfo { get; }

        /// <summary>
        /// Gets the collection of vertex positions
        /// </summary>
        public Vector3Collection Positions { get; }

        /// <summary>
        /// Gets the collection of triangle indices based on vertexes from which triangles are made. 
        /// Indices are coming in groups of three is used throughout the terrain tile data. 
        /// </summary>
        public IntCollection TriangleIndices { get; }

        /// <summary>
        /// Gets the collection of normals
        /// </summary>
        public Vector3Collection Normals { get; }

        /// <summary>
        /// Gets the collection of vertices each identified by their LOD level and 
        /// their X and Y spot in the terrain grid, which is a square sub-tile. 
        /// </summary>
        public ReadOnlyCollection<TerrainGridPoint> InputGridPoints { get; }

        /// <summary>
        /// Gets the index of the vertex in the terrain vertex where the "skirt"
        /// section of vertices and triangles starts. 
        /// </summary>
        public int SkirtFirstTriangleVertexIndex { get; }
    }
}
