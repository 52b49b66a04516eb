/*
 * Holds one immutable terrain tile (grid position, bounds, four sub-tile descriptors, a triangle
 * mesh with per-point normals, and source grid points) and converts it to and from a versioned
 * binary file. SaveTile writes fields in a fixed order that Deserialize reads back in exactly the
 * same order, so a change to one must be mirrored in the other. Deserialize checks the signature,
 * version and counts, then passes the arrays to the constructor, which enforces the mesh and skirt
 * index rules. Load opens a file and delegates to Deserialize.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace ElleVo.Maps3DX.Data.Terrains
{
    public class TerrainTile
    {
        /// <summary>
        /// All checks run before any property is set, so a rejected tile yields no object.
        /// Structural problems throw IOException, but a sub-tile count other than four throws
        /// InvalidOperationException. ReadOnlyCollection wraps the arrays without copying them, so
        /// a caller that keeps an array can still change what the tile exposes.
        /// </summary>
        public TerrainTile(
            int level,
            int tileX,
            int tileY,
            Point3D tileCenter,
            Size3D tileSize,
            Point3D coordinatesOffset,
            float maxError,
            TerrainSubTileInfo[] subTilesInfo,
            int skirtFirstPointIndex,
            int skirtFirstTriangleVertexIndex,
            TerrainTileVertex[] points,
            int[] triangleVertices,
            TerrainTileVertex[] normals,
            TerrainGridPoint[] inputGridPoints)
        {
            #region Check

            if (subTilesInfo.Length != 4) throw new InvalidOperationException();
            if (!points.Any()) throw new IOException("Invalid tile");
            if (!triangleVertices.Any() || triangleVertices.Length % 3 != 0) throw new IOException("Invalid tile");
            // A skirt start equal to the array length is allowed and gives an empty range; for
            // example, 100 points with SkirtFirstPointIndex 100 have no skirt points.
            if (skirtFirstPointIndex < 0 || skirtFirstPointIndex > points.Length) throw new IOException("Invalid tile");
            // The triangle skirt start must fall on a triangle boundary: with 300 indices, 297
            // passes but 298 is rejected.
            if (skirtFirstTriangleVertexIndex < 0 || skirtFirstTriangleVertexIndex > triangleVertices.Length
                || skirtFirstTriangleVertexIndex % 3 != 0) throw new IOException("Invalid tile");

            #endregion

            Level = level;
            TileX = tileX;
            TileY = tileY;
            TileCenter = tileCenter;
            TileSize = tileSize;
            CoordinatesOffset = coordinatesOffset;
            MaxTriangulationElevationError = maxError;
            SubTilesInfo = new ReadOnlyCollection<TerrainSubTileInfo>(subTilesInfo);
            // Counts the children whose Exists flag is set; for example, flags true, false, true,
            // true give 3.
            NumberOfSubTiles = SubTilesInfo.Count(st => st.Exists);
            SkirtFirstPointIndex = skirtFirstPointIndex;
            SkirtFirstTriangleVertexIndex = skirtFirstTriangleVertexIndex;
            Points = new ReadOnlyCollection<TerrainTileVertex>(points);
            TriangleVertices = new ReadOnlyCollection<int>(triangleVertices);
            Normals = new ReadOnlyCollection<TerrainTileVertex>(normals);
            InputGridPoints = new ReadOnlyCollection<TerrainGridPoint>(inputGridPoints);
        }

        [Conditional("DEBUG")]
        private void CheckTile()
        {
            for (int i = 0; i < TriangleVertices.Count / 3; i++)
            {
            }

            var vertices = TriangleVertices.Distinct().OrderBy(ix => ix).ToArray();
        }

        public int Level { get; }
        public int TileX { get; }
        public int TileY { get; }
        public Point3D TileCenter { get; }
        public Size3D TileSize { get; }
        public Point3D CoordinatesOffset { get; }
        public float MaxTriangulationElevationError { get; }
        public ReadOnlyCollection<TerrainSubTileInfo> SubTilesInfo { get; }
        /// <summary>
        /// The four corner accessors depend on the fixed order of SubTilesInfo given by the index
        /// constants.
        /// </summary>
        public TerrainSubTileInfo TopLeftSubTileInfo => SubTilesInfo[TopLeftSubTileIndex];
        public TerrainSubTileInfo TopRightSubTileInfo => SubTilesInfo[TopRightSubTileIndex];
        public TerrainSubTileInfo BottomLeftSubTileInfo => SubTilesInfo[BottomLeftSubTileIndex];
        public TerrainSubTileInfo BottomRightSubTileInfo => SubTilesInfo[BottomRightSubTileIndex];
        public int NumberOfSubTiles { get; }
        public int SkirtFirstPointIndex { get; }
        public int SkirtFirstTriangleVertexIndex { get; }
        public ReadOnlyCollection<TerrainTileVertex> Points { get; }
        public ReadOnlyCollection<int> TriangleVertices { get; }
        public ReadOnlyCollection<TerrainTileVertex> Normals { get; }
        public ReadOnlyCollection<TerrainGridPoint> InputGridPoints { get; }

        /// <summary>
        /// Creates or overwrites the file. Point3D and Size3D components are written as 8-byte
        /// doubles, while the error values and mesh coordinates are cast to 4-byte floats, matching
        /// the ReadDouble and ReadSingle calls in Deserialize.
        /// </summary>
        public void SaveTile(string path)
        {
            using (var writeStream = File.Create(path))
            using (var writer = new BinaryWriter(writeStream))
            {
                // Write(byte[]) emits the raw signature bytes with no length prefix, and Version
                // is a ushort that takes two bytes, as ReadBytes and ReadUInt16 expect.
                writer.Write(Signature);
                writer.Write(Version);
                writer.Write(Level);
                writer.Write(TileX);
                writer.Write(TileY);
                writer.Write(TileCenter.X);
                writer.Write(TileCenter.Y);
                writer.Write(TileCenter.Z);
                writer.Write(TileSize.X);
                writer.Write(TileSize.Y);
                writer.Write(TileSize.Z);
                writer.Write(CoordinatesOffset.X);
                writer.Write(CoordinatesOffset.Y);
                writer.Write(CoordinatesOffset.Z);
                writer.Write((float)MaxTriangulationElevationError);

                foreach (var subTileInfo in SubTilesInfo)
                {
                    writer.Write(subTileInfo.Exists);
                    writer.Write(subTileInfo.TileCenter.X);
                    writer.Write(subTileInfo.TileCenter.Y);
                    writer.Write(subTileInfo.TileCenter.Z);
                    writer.Write(subTileInfo.TileSize.X);
                    writer.Write(subTileInfo.TileSize.Y);
                    writer.Write(subTileInfo.TileSize.Z);
                    writer.Write((float)subTileInfo.MaxTriangulationElevationError);
                }

                // Only the point and index counts are stored. Normals and grid points are read
                // back using the point count, so a tile round-trips only when Normals and
                // InputGridPoints are as long as Points.
                writer.Write(Points.Count);
                writer.Write(TriangleVertices.Count);
                writer.Write(SkirtFirstPointIndex);
                writer.Write(SkirtFirstTriangleVertexIndex);

                foreach (var point in Points)
                {
                    writer.Write((float)point.X);
                    writer.Write((float)point.Y);
                    writer.Write((float)point.Z);
                }

                foreach (var vertexIx in TriangleVertices)
                {
                    writer.Write(vertexIx);
                }

                foreach (var n in Normals)
                {
                    writer.Write((float)n.X);
                    writer.Write((float)n.Y);
                    writer.Write((float)n.Z);
                }

                // The per-point field order must match Deserialize, which reads Int32, Int32,
                // Double.
                foreach (var p in InputGridPoints)
                {
                    writer.Write(p.X);
                    writer.Write(p.Y);
                    writer.Write(p.Z);
                }
            }
        }

        /// <summary>
        /// Reads the layout written by SaveTile. Disposing the BinaryReader also closes the passed
        /// stream.
        /// </summary>
        public static TerrainTile Deserialize(Stream stream)
        {
            try
            {
                using (var reader = new BinaryReader(stream))
                {
                    var signature = reader.ReadBytes(Signature.Length);
                    if (Enumerable.Range(0, Signature.Length).Any(ix => signature[ix] != Signature[ix]))
                    {
                        throw new IOException("Invalid signature");
                    }

                    var version = reader.ReadUInt16();
                    // Only the exact current version is accepted. Any other version is rejected,
                    // not converted.
                    if (version != Version)
                    {
                        throw new IOException("Invalid version");
                    }

                    var level = reader.ReadInt32();
                    var tileX = reader.ReadInt32();
                    var tileY = reader.ReadInt32();
                    var tileCenter = new Point3D(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                    var tileSize = new Size3D(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                    var coordinatesOffset = new Point3D(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                    var maxTriangulationElevationError = reader.ReadSingle();
                    // C# evaluates arguments left to right, and ToArray forces all four sub-tiles
                    // to be read here, before the counts that follow them in the stream.
                    var subTilesInfo = Enumerable.Range(0, 4).Select(ix => new TerrainSubTileInfo(
                        reader.ReadBoolean(),
                        new Point3D(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble()),
                        new Size3D(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble()),
                        reader.ReadSingle())).ToArray();

                    var numberOfPoints = reader.ReadInt32();
                    // These upper bounds stop a corrupt header from causing huge allocations. The
                    // point limit comes from TileWidthHeightPoints, and triangle indices are
                    // capped at ten per point: 1000 points allow up to 10000 indices.
                    if (numberOfPoints <= 0 || numberOfPoints > TerrainTile.TileWidthHeightPoints.Pow2() * 2) throw new IOException("Tile read error");
                    var numberOfTriangleVertices = reader.ReadInt32();
                    if (numberOfTriangleVertices <= 0
                        || numberOfTriangleVertices % 3 != 0
                        || numberOfTriangleVertices > numberOfPoints * 10) throw new IOException("Tile read error");
                    var skirtFirstPointIndex = reader.ReadInt32();
                    // Skirt indices are not range-checked here; the constructor rejects values
                    // outside the point and index counts.
                    var skirtFirstTriangleVertexIndex = reader.ReadInt32();

                    var points = new TerrainTileVertex[numberOfPoints];
                    for (int i = 0; i < numberOfPoints; i++)
                    {
                        points[i] = new TerrainTileVertex(
                            reader.ReadSingle(),
                            reader.ReadSingle(),
                            reader.ReadSingle());
                    }

                    var triangleVertices = new int[numberOfTriangleVertices];
                    for (int i = 0; i < numberOfTriangleVertices; i++)
                    {
                        triangleVertices[i] = reader.ReadInt32();
                    }

                    var normals = new TerrainTileVertex[numberOfPoints];
                    for (int i = 0; i < numberOfPoints; i++)
                    {
                        normals[i] = new TerrainTileVertex(
                            reader.ReadSingle(),
                            reader.ReadSingle(),
                            reader.ReadSingle());
                    }

                    var inputGridPoints = new TerrainGridPoint[numberOfPoints];
                    for (int i = 0; i < numberOfPoints; i++)
                    {
                        inputGridPoints[i] = new TerrainGridPoint(
                            reader.ReadInt32(),
                            reader.ReadInt32(),
                            reader.ReadDouble());
                    }

                    return new TerrainTile(
                        level,
                        tileX,
                        tileY,
                        tileCenter,
                        tileSize,
                        coordinatesOffset,
                        maxTriangulationElevationError,
                        subTilesInfo,
                        skirtFirstPointIndex,
                        skirtFirstTriangleVertexIndex,
                        points,
                        triangleVertices,
                        normals,
                        inputGridPoints);
                }
            }
            catch (ArgumentException exc)
            {
                // An ArgumentException from anywhere in the read is rethrown as an IOException,
                // with the original kept as the inner exception.
                throw new IOException("Could not read tile", exc);
            }
            catch (Exception exc) when (exc.IsCommonMaps3DXException())
            {
                // Other exceptions are wrapped only when the IsCommonMaps3DXException filter
                // accepts them; the rest propagate unchanged.
                throw new IOException("Could not read tile", exc);
            }
        }

        /// <summary>
        /// The file handle is released whether Deserialize returns or throws.
        /// </summary>
        public static TerrainTile Load(string filePath)
        {
            using (var stream = File.OpenRead(filePath))
            {
                return Deserialize(stream);
            }
        }

        public const int TileWidthHeightPoints = 256;
        /// <summary>
        /// These are the positions of the corners in SubTilesInfo, in the order SaveTile writes
        /// them and Deserialize reads them.
        /// </summary>
        public const int TopLeftSubTileIndex = 0;
        public const int TopRightSubTileIndex = 1;
        public const int BottomLeftSubTileIndex = 2;
        public const int BottomRightSubTileIndex = 3;
        /// <summary>
        /// Deserialize accepts only an exact match, so this value must change whenever the binary
        /// layout changes.
        /// </summary>
        private const ushort Version = 3;
        private static readonly byte[] Signature = new byte[] { (byte)'4', (byte)'D', (byte)'N', (byte)'T' };

        /// <summary>
        /// Maps each sub-tile index to (ix % 2, ix / 2): 0→(0,0), 1→(1,0), 2→(0,1), 3→(1,1). This
        /// agrees with top-left, top-right, bottom-left and bottom-right, so x is the column and y
        /// the row.
        /// </summary>
        public static readonly ReadOnlyCollection<(int x, int y)> SubTileLocalIndexes = new ReadOnlyCollection<(int x, int y)>(
        Enumerable.Range(0, 4).Select(ix => (ix % 2, ix / 2)).ToArray());
    }
}
