/*
 * Stores a regular elevation grid as square tiles of TileSize by TileSize cells, each quantized to
 * the fewest bits per cell that keep the value step within Precision. Tiles holding only NaN are
 * kept as null. A grid is filled band by band from a row callback, read from a binary stream that
 * may be gzip-compressed, or cut from another grid by ExtractRegion, and Save writes the layout
 * the stream constructor reads. The indexer decodes a cell and applies the vertical unit factor
 * and VerticalOffset, and Interpolate blends up to four neighbouring cells. PackedGridFactory
 * feeds scattered points in as rows through a sliding window of cached rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Media3D;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using Point = System.Windows.Point;

namespace ElleVo.NavViewCore.DTM;

/// <summary>
/// Represents a uniform grid optimized for minimal memory use, space efficient loading, compressed storage and fast access speed for <see cref="Point3D"/> points.
/// Grid space is organized in tiles. Each tile contains a subset of columns and can use compression depending on the number of NaNs present within the tile.
/// </summary>
public class PackedGrid : IGrid
{
    /// <summary>
    /// Written as raw characters with no length prefix and compared against exactly this many
    /// characters on load, so the header layout depends on its length.
    /// </summary>
    private const string FileSignature = "LIB3D_PACKED_GRID";
    /// <summary>
    /// Loading rejects any stream whose stored version differs from this value.
    /// </summary>
    private const int FileFormatVersion = 1;

    /// <summary>
    /// Indexed first by tile row (cell row / TileSize), then by tile column (cell column /
    /// TileSize); a null entry stands for a tile whose cells are all NaN.
    /// </summary>
    private readonly Tile[][] data;
    /// <summary>
    /// Cache behind ScaleFactor, filled on the first cell read.
    /// </summary>
    private double? scaleFactor;

    /// <summary>
    /// Takes an already built tile array as is, without re-encoding; CreateBottomToTop and
    /// ExtractRegion build through it.
    /// </summary>
    private PackedGrid(Guid id, double precision, int cellCountX, int cellCountY, double minX, double minY, double cellSizeX, double cellSizeY, Tile[][] data, IVerticalCrs verticalCrs, int tileSize)
    {
        Id = id;
        Precision = precision;
        CellCountX = cellCountX;
        CellCountY = cellCountY;
        MinX = minX;
        MinY = minY;
        CellSizeX = cellSizeX;
        CellSizeY = cellSizeY;
        this.data = data;
        VerticalCrs = verticalCrs;
        TileSize = tileSize;
    }

    /// <summary>
    /// Calls getRowFunc with descending row indices, from cellCountY − 1 down to 0, but stores each
    /// row at the same tile position as the public row constructor, so both give the same layout.
    /// Each returned array must hold at least cellCountX values.
    /// </summary>
    public static PackedGrid CreateBottomToTop(double precision, int cellCountX, int cellCountY, double minX, double minY, double cellSizeX, double cellSizeY, Func<int, double[]> getRowFunc, IVerticalCrs verticalCrs, int tileSize = 16)
    {
        // Ceiling division for counts of one or more: 100 cells with tile size 16 give 1 + 99 / 16
        // = 7 tile columns.
        var arrayWidth = 1 + (cellCountX - 1) / tileSize;
        var grid = Utilities.NewJuggedArray<Tile>(1 + (cellCountY - 1) / tileSize, arrayWidth);
        // One band of tileSize input rows, padded to whole tiles; columns past cellCountX are
        // never written and stay NaN, so edge tiles are padded with NaN.
        var arrayToCopyFrom = Utilities.NewJuggedArray<double>(tileSize, arrayWidth * tileSize, double.NaN);

        for (var yRange = (cellCountY - 1) / tileSize; yRange >= 0; yRange--)
        {
            for (var x = tileSize - 1; x >= 0; x--)
            {
                var i = yRange * tileSize + x;
                // Row indices past the grid end are filled with NaN so the partial tile row is
                // padded.
                if (i >= cellCountY)
                {
                    for (var j = 0; j < cellCountX; j++)
                        arrayToCopyFrom[x][j] = double.NaN;
                    continue;
                }

                var array = getRowFunc(i);

                for (var j = 0; j < cellCountX; j++)
                    arrayToCopyFrom[x][j] = array[j];
            }

            for (var xRange = 0; xRange < cellCountX; xRange += tileSize)
            {
                var tile = new Tile(arrayToCopyFrom, xRange, precision, tileSize);
                // A tile with no value at all is dropped to null, so it costs no storage and reads
                // back as NaN.
                grid[yRange][xRange / tileSize] = tile.IsAllNaNs ? null : tile;
            }
        }

        return new(Guid.NewGuid(), precision, cellCountX, cellCountY, minX, minY, cellSizeX, cellSizeY, grid, verticalCrs, tileSize);
    }

    /// <summary>
    /// Requests rows in ascending order, 0 to CellCountY − 1, one band of TileSize rows at a time,
    /// and encodes that band into tiles before asking for the next; PackedGridFactory's row
    /// callback relies on this order.
    /// </summary>
    public PackedGrid(double precision, int cellCountX, int cellCountY, double minX, double minY, double cellSizeX, double cellSizeY, Func<int, double[]> getRowFunc, IVerticalCrs verticalCrs, int tileSize = 16)
    {
        Id = Guid.NewGuid();
        VerticalCrs = verticalCrs;
        Precision = precision;
        TileSize = tileSize;

        CellCountX = cellCountX;
        CellCountY = cellCountY;
        MinX = minX;
        MinY = minY;
        CellSizeX = cellSizeX;
        CellSizeY = cellSizeY;

        var arrayWidth = 1 + (CellCountX - 1) / TileSize;
        data = Utilities.NewJuggedArray<Tile>(1 + (CellCountY - 1) / TileSize, arrayWidth);
        var arrayToCopyFrom = Utilities.NewJuggedArray<double>(TileSize, arrayWidth * TileSize, double.NaN);

        for (var yRange = 0; yRange < CellCountY; yRange += TileSize)
        {
            for (var x = 0; x < TileSize; x++)
            {
                // In the last band, rows beyond CellCountY are cleared because the reused buffer
                // still holds the previous band's values.
                if (yRange + x >= CellCountY)
                {
                    for (var j = 0; j < CellCountX; j++)
                        arrayToCopyFrom[x][j] = double.NaN;
                    continue;
                }

                var array = getRowFunc(yRange + x);

                for (var j = 0; j < CellCountX; j++)
                    arrayToCopyFrom[x][j] = array[j];
            }

            for (var xRange = 0; xRange < CellCountX; xRange += TileSize)
            {
                // Each Tile reads TileSize columns starting at xRange from all TileSize buffered
                // rows.
                var tile = new Tile(arrayToCopyFrom, xRange, precision, TileSize);
                data[yRange / TileSize][xRange / TileSize] = tile.IsAllNaNs ? null : tile;
            }
        }
    }

    /// <summary>
    /// Creates a sub grid given a bounding box.
    /// </summary>
    public static PackedGridData ExtractRegion(PackedGrid packedGrid, double minX, double minY, double maxX, double maxY)
    {
        // Point count and Z range are gathered only over the tiles copied into the result, from
        // raw decoded tile values before ScaleFactor and VerticalOffset; with no valid cell, MinZ
        // stays double.MaxValue and MaxZ double.MinValue.
        var pointCount = 0;
        var minZ = double.MaxValue;
        var maxZ = double.MinValue;

        // Align start of region to tile start
        var typeMinX = (int)Math.Floor((minX - packedGrid.MinX) / packedGrid.CellSizeX);
        if (typeMinX > packedGrid.CellCountX) return null; // chunk outside the model
        var typeMinY = (int)Math.Floor((minY - packedGrid.MinY) / packedGrid.CellSizeY);
        if (typeMinY > packedGrid.CellCountY) return null; // chunk outside the model
        // Align end of region to tile end
        var typeMaxX = (int)Math.Ceiling((maxX - packedGrid.MinX) / packedGrid.CellSizeX);
        // The end index is clamped to the cell count so the tile range never runs past the source
        // tile array.
        typeMaxX = Math.Min(typeMaxX, packedGrid.CellCountX);
        var typeMaxY = (int)Math.Ceiling((maxY - packedGrid.MinY) / packedGrid.CellSizeY);
        typeMaxY = Math.Min(typeMaxY, packedGrid.CellCountY);

        if (typeMinX < 0 && typeMaxX < 0) return null; // chunk outside the model
        if (typeMinY < 0 && typeMaxY < 0) return null; // chunk outside the model
        // Negative start indices are clamped to 0, which keeps boxes that only partly overlap the
        // grid.
        typeMinX = Math.Max(typeMinX, 0);
        typeMinY = Math.Max(typeMinY, 0);

        // The cell range widens to whole tiles: with MinX 0, CellSizeX 1, TileSize 16 and a box
        // from 20 to 40, cells 20 to 40 give tile columns 1 (floor 20 / 16) up to 3 (ceil 40 /
        // 16), so 2 tiles, 32 cells and a result origin of 16.
        var tileStartX = (int)Math.Floor((double)typeMinX / packedGrid.TileSize);
        var tileStartY = (int)Math.Floor((double)typeMinY / packedGrid.TileSize);
        var tileEndX = (int)Math.Ceiling((double)typeMaxX / packedGrid.TileSize);
        var tileEndY = (int)Math.Ceiling((double)typeMaxY / packedGrid.TileSize);
        var tileCountX = (tileEndX - tileStartX);
        var tileCountY = (tileEndY - tileStartY);

        // The result always covers whole tiles, so its cell counts can include NaN padding beyond
        // the source edge.
        var gridCountX = tileCountX * packedGrid.TileSize;
        var gridCountY = tileCountY * packedGrid.TileSize;

        var resultGrid = Utilities.NewJuggedArray<Tile>(tileCountY, tileCountX);
        for (var y = 0; y < resultGrid.Length; y++)
            for (var x = 0; x < resultGrid[y].Length; x++)
            {
                var tile = packedGrid.data[y + tileStartY][x + tileStartX];
                if (tile != null && !tile.IsAllNaNs)
                {
                    // Tiles are shared with the source grid rather than copied; a Tile's fields
                    // are read-only after construction.
                    resultGrid[y][x] = tile;
                    for (int i = 0; i < packedGrid.TileSize; i++)
                    {
                        for (int j = 0; j < packedGrid.TileSize; j++)
                        {
                            var v = tile[i, j];
                            if (!double.IsNaN(v))
                            {
                                pointCount++;
                                minZ = Math.Min(minZ, v);
                                maxZ = Math.Max(maxZ, v);
                            }
                        }
                    }
                }
            }

        // The origin moves to the corner of the first copied tile, so cell 0 of the result is the
        // first cell of that tile.
        var resultMinX = packedGrid.MinX + tileStartX * packedGrid.TileSize * packedGrid.CellSizeX;
        var resultMinY = packedGrid.MinY + tileStartY * packedGrid.TileSize * packedGrid.CellSizeY;

        // The new grid gets a fresh Id; VerticalOffset is not carried over and stays 0.
        return new()
        {
            PackedGrid = new(Guid.NewGuid(), packedGrid.Precision, gridCountX, gridCountY, resultMinX, resultMinY,
                packedGrid.CellSizeX, packedGrid.CellSizeY, resultGrid, packedGrid.VerticalCrs, packedGrid.TileSize),
            PointCount = pointCount,
            MinZ = minZ,
            MaxZ = maxZ
        };
    }

    /// <summary>
    /// The opened file stream is handed on and is disposed along with the reader when loading
    /// finishes.
    /// </summary>
    public PackedGrid(string file, IVerticalCrs verticalCrs, double verticalOffset = 0) : this(File.OpenRead(file), verticalCrs, verticalOffset) { }

    /// <summary>
    /// Peeks at the first two bytes for the gzip magic number 0x1F 0x8B and restores the position,
    /// so reading starts from the same place either way; a stream shorter than two bytes counts as
    /// uncompressed.
    /// </summary>
    private static bool IsGZipCompressed(Stream stream)
    {
        if (!stream.CanSeek) throw new InvalidOperationException("Stream must be seekable.");
        var startPos = stream.Position;
        var headerData = new byte[2];
        var readBytesCount = stream.Read(headerData, 0, 2);
        stream.Position = startPos;
        return readBytesCount == 2 && headerData[0] == 0x1F && headerData[1] == 0x8B;
    }

    /// <summary>
    /// Reads the layout Save writes: signature, version, TileSize, Precision, cell counts, origin,
    /// cell sizes, then one tile record per slot in row-major tile order. VerticalOffset is not in
    /// the stream and comes from the caller. A wrong signature, version or header value raises
    /// IOException.
    /// </summary>
    public PackedGrid(Stream stream, IVerticalCrs verticalCrs, double verticalOffset = 0)
    {
        Id = Guid.NewGuid();
        VerticalCrs = verticalCrs;
        VerticalOffset = verticalOffset;

        var readStream = stream;
        if (IsGZipCompressed(stream))
            readStream = new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Decompress,
                false);

        using var reader = new BinaryReader(readStream);
        if (FileSignature != new string(reader.ReadChars(FileSignature.Length)))
            throw new IOException();

        if (FileFormatVersion != reader.ReadInt32())
            throw new IOException();

        TileSize = reader.ReadInt32();
        Precision = reader.ReadDouble();
        CellCountX = reader.ReadInt32();
        CellCountY = reader.ReadInt32();
        MinX = reader.ReadDouble();
        MinY = reader.ReadDouble();
        CellSizeX = reader.ReadDouble();
        CellSizeY = reader.ReadDouble();

        if (TileSize <= 0 || CellCountX < 0 || CellCountY < 0)
            throw new IOException();

        // A cell count of 0 still gets one tile slot, since 1 + (0 − 1) / TileSize truncates to 1.
        data = Utilities.NewJuggedArray<Tile>(1 + (CellCountY - 1) / TileSize, 1 + (CellCountX - 1) / TileSize);

        for (int y = 0; y < data.Length; y++)
        for (int x = 0; x < data[y].Length; x++)
        {
            var tile = new Tile(reader, TileSize);
            // Records stored with length 0 leave the slot null.
            if (!tile.IsAllNaNs)
                data[y][x] = tile;
        }
    }

    public Guid Id { get; set; }

    /// <summary>
    /// Precision in meters
    /// </summary>
    public double Precision { get; private set; }

    public int CellCountX { get; private set; }

    public int CellCountY { get; private set; }

    public double MinX { get; private set; }

    public double MinY { get; private set; }

    public double CellSizeX { get; private set; }

    public double CellSizeY { get; private set; }
    public double VerticalOffset { get; set; }
    public IVerticalCrs VerticalCrs { get; private set; }
    /// <summary>
    /// Multiplier for stored values: the ElevationValue of a one-unit Length in the vertical CRS's
    /// unit, computed on first use and cached, so VerticalCrs must be set before any cell is read.
    /// </summary>
    private double ScaleFactor => (scaleFactor ??= new Length(1, VerticalCrs.UoM).ElevationValue);

    public int TileSize { get; }

    public double this[int xIndex, int yIndex]
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        get
        {
            if (xIndex < 0 || xIndex >= CellCountX || yIndex < 0 || yIndex >= CellCountY)
                return double.NaN;

            var tile = data[yIndex / TileSize][xIndex / TileSize];
            // Out-of-range indices and null tiles give NaN; otherwise the decoded value is scaled
            // and shifted, so a stored 12.5 with factor 1 and offset 100 reads as 112.5. The tile
            // indexer takes column, then row.
            return tile?[xIndex % TileSize, yIndex % TileSize] * ScaleFactor + VerticalOffset ?? double.NaN;
        }
    }

    /// <summary>
    /// Saves uncompressed; the created file is closed when the writer is disposed at the end of
    /// Save.
    /// </summary>
    public void Save(string path) => Save(File.Create(path));

    /// <summary>
    /// The stream is disposed when writing ends. With compress set, the output is gzip data, which
    /// the stream constructor detects from its header.
    /// </summary>
    public void Save(Stream stream, bool compress = false)
    {
        var writeStream = stream;
        if (compress)
            writeStream = new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Compress, false);

        using var writer = new BinaryWriter(writeStream);
        writer.Write(FileSignature.ToCharArray());
        writer.Write(FileFormatVersion);

        writer.Write(TileSize);
        writer.Write(Precision);
        writer.Write(CellCountX);
        writer.Write(CellCountY);
        writer.Write(MinX);
        writer.Write(MinY);
        writer.Write(CellSizeX);
        writer.Write(CellSizeY);
        for (int y = 0; y < data.Length; y++)
        for (int x = 0; x < data[y].Length; x++)
        {
            var tile = data[y][x];

            // An empty slot is written as length 0, the same record an all-NaN Tile would write,
            // and loads back as null.
            if (tile == null)
                writer.Write(0);
            else
                tile.Serialize(writer);
        }
    }

    /// <summary>
    /// Counts 8 bytes per tile slot plus each stored tile's MemoryUsed; stored tiles always hold
    /// data, because all-NaN tiles are kept as null.
    /// </summary>
    public long GetMemoryUsed()
    {
        return data.Length * data[0].Length * sizeof(ulong)
               + data.SelectMany(row => row).Sum(tile => tile == null ? 0 : tile.MemoryUsed);
    }

    /// <summary>
    /// Interpolates Z value from a location. Returns NaN if interpolation is invalid.
    /// </summary>
    public double Interpolate(double x, double y)
    {
        // Determine the grid cell coordinates
        var gridX = (int)Math.Floor((x - MinX) / CellSizeX);
        // gridX and gridY pick the node at or before the point on each axis; the loops read that
        // node and its neighbours at +1 on each axis, and the indexer returns NaN for any outside
        // the grid, so points near an edge see fewer values.
        var gridY = (int)Math.Floor((y - MinY) / CellSizeY);

        // Accumulators for weighted average
        double zSum = 0;
        double weightSum = 0;

        // Number of valid points found
        int validPointsCount = 0;

        // Radius or threshold for checking surrounding points
        double radius = Math.Sqrt(CellSizeX * CellSizeX + CellSizeY * CellSizeY) / 100;

        // Iterate through the surrounding 4 grid points
        for (int yOffset = gridY; yOffset < gridY + 2; yOffset++)
        {
            var dy = y - (MinY + yOffset * CellSizeY);
            for (int xOffset = gridX; xOffset < gridX + 2; xOffset++)
            {
                var zValue = this[xOffset, yOffset];
                if (!double.IsNaN(zValue))
                {
                    // Distances are in grid coordinate units. A node closer than one hundredth of
                    // the cell diagonal is returned as is, which also keeps the 1 / distance
                    // weight from dividing by zero.
                    var dx = x - (MinX + xOffset * CellSizeX);
                    // Calculate the distance from the point to the grid point using the pre-calculated offset
                    var distance = Math.Sqrt(dx * dx + dy * dy);

                    // If a point is within the threshold, consider its Z value as the answer
                    if (distance < radius)
                    {
                        return zValue; // Direct match found, return immediately
                    }

                    // Apply higher weight for closer points
                    var w = 1.0 / distance;
                    // Inverse-distance weighting: at offset (0.25, 0.5) inside a unit cell, the
                    // nodes at x 0 are about 0.56 away and those at x 1 about 0.90, so the near
                    // pair weighs about 1.6 times as much.
                    zSum += (zValue * w);
                    weightSum += w;
                    validPointsCount++;
                }
            }
        }

        // Ensure we have at least some points to average, else consider interpolation invalid
        if (validPointsCount < 3)
            return double.NaN;

        // Compute and return the weighted average if there are enough points
        return zSum / weightSum;
    }

    public Point3D InterpolatePoint(double x, double y)
    {
        return new(x, y, Interpolate(x, y));
    }

    public IEnumerable<Point3D> Interpolate(double startX, double startY, double endX, double endY, double maxSpacing)
    {
        var distance = new Point3D(startX, startY, 0).DistanceTo(new(endX, endY, 0));
        // Segments are distance / maxSpacing truncated plus 2, and the loop yields both end
        // points: a length of 10 with spacing 3 gives 5 segments and 6 points 2 apart. A
        // zero-length line still yields 3 identical points.
        var numberOfPoints = 2 + (int)(distance / maxSpacing); // add some to not miss some
        for (var i = 0; i <= numberOfPoints; i++)
            yield return InterpolatePoint(startX + (endX - startX) / numberOfPoints * i, startY + (endY - startY) / numberOfPoints * i);
    }

    /// <summary>
    /// Yields the first vertex once, then each segment's samples without its first point, which
    /// repeats the previous segment's end. An empty polyline throws on First, and nothing is
    /// computed until the result is enumerated.
    /// </summary>
    public IEnumerable<Point3D> Interpolate(IList<Point> polyline, double maxSpacing)
    {
        // create line
        yield return InterpolatePoint(polyline.First().X, polyline.First().Y);
        for (var i = 0; i < polyline.Count - 1; i++)
        {
            var points = Interpolate(polyline[i].X, polyline[i].Y, polyline[i + 1].X, polyline[i + 1].Y, maxSpacing);
            foreach (var point in points.Skip(1))
                yield return point;
        }
    }

    /// <summary>
    /// Packs TileSize × TileSize cells into 32-bit words as unsigned codes: 0 marks NaN and code c
    /// stands for min + step × (c − 1). Cell k = row × tileSize + column sits in word k /
    /// pixelsPerUInt at bit offset bitsPerPixel × (k % pixelsPerUInt).
    /// </summary>
    private class Tile
    {
        private readonly int tileSize;
        private readonly int bitsPerPixel;
        private readonly int pixelsPerUInt;
        private readonly double min;
        private readonly double step;
        /// <summary>
        /// Null when every cell is NaN, and bitsPerPixel is then 0.
        /// </summary>
        private readonly uint[] data;

        /// <summary>
        /// inputData is indexed [row][column]; the tile covers all tileSize rows and the columns
        /// from startIndex to startIndex + tileSize − 1.
        /// </summary>
        public Tile(double[][] inputData, int startIndex, double precision, int tileSize)
        {
            this.tileSize = tileSize;
            var minZValue = double.MaxValue;
            var maxZValue = double.MinValue;
            for (int x = 0; x < this.tileSize; x++)
                for (int y = 0; y < this.tileSize; y++)
                {
                    var v = inputData[x][startIndex + y];
                    if (!double.IsNaN(v))
                    {
                        if (minZValue > v) minZValue = v;
                        if (maxZValue < v) maxZValue = v;
                    }
                }

            if (minZValue == double.MaxValue)
                return; // All NaNs, do not store any data.

            var tileDelta = maxZValue - minZValue;
            // A flat tile still gets a non-zero range, so step is never 0.
            if (tileDelta < precision / 1000) tileDelta = precision / 1000; // Avoid rounding errors

            // Bit depth grows until step fits precision: with a range of 10 and precision 0.1, 6
            // bits give 10 / 62 ≈ 0.16 (too coarse) and 7 bits give 10 / 126 ≈ 0.079. 7 bits fit 4
            // codes per word, and 8 bits also fit 4, so the next loop widens to 8 and step becomes
            // 10 / 254 ≈ 0.039.
            bitsPerPixel = 2;
            while (tileDelta / (uint)((1 << bitsPerPixel) - 2) > precision) // -2 for special values
            {
                bitsPerPixel++;
                if (bitsPerPixel == 32)
                    break;
            }

            pixelsPerUInt = 32 / bitsPerPixel;
            // Spare bits in each word go to finer steps without lowering the number of cells per
            // word.
            while (bitsPerPixel < 32 && 32 / (bitsPerPixel + 1) == pixelsPerUInt)
                bitsPerPixel++;

            min = minZValue;
            // Codes 1 to 2^bits − 1 span min to max, so the divisor is 2^bits − 2; for 32 bits, −2
            // cast to uint gives 2^32 − 2.
            step = tileDelta / (uint)(bitsPerPixel == 32 ? -2 : (1 << bitsPerPixel) - 2); // -2 for special values

            // With the default tile size 16 and 16 cells per word this is (256 + 15) / 16 = 16
            // words.
            data = new uint[(this.tileSize * this.tileSize + this.tileSize - 1) / pixelsPerUInt];

            for (var x = 0; x < this.tileSize; x++)
                for (var y = 0; y < this.tileSize; y++)
                {
                    // set pixel
                    var d = inputData[x][startIndex + y];
                    // min maps to code 1 and max to the top code, while NaN stays 0; words start
                    // at zero, so OR-ing places each code in its own slot.
                    var i = double.IsNaN(d) ? 0 : (uint)Math.Round((d - min) / step + 1);
                    data[(x * this.tileSize + y) / pixelsPerUInt] |= i << bitsPerPixel * ((x * this.tileSize + y) % pixelsPerUInt);
                }
        }

        /// <summary>
        /// Reads the record Serialize writes and checks that its word count and bit depth can hold
        /// tileSize × tileSize cells before any cell is read.
        /// </summary>
        public Tile(BinaryReader reader, int tileSize)
        {
            this.tileSize = tileSize;

            var length = reader.ReadInt32();

            if (length == 0)
                return; // All NaNs, no data was stored.

            // The int.MaxValue / 4 bound keeps length * 4 from overflowing int.
            if (length < 0 || length > (long)tileSize * tileSize + tileSize - 1 || length > int.MaxValue / 4)
                throw new IOException();

            var bytes = reader.ReadBytes(length * 4);
            if (bytes.Length != length * 4)
                throw new EndOfStreamException();

            data = new uint[length];
            Buffer.BlockCopy(bytes, 0, data, 0, bytes.Length);
            bitsPerPixel = reader.ReadInt32();
            if (bitsPerPixel < 1 || bitsPerPixel > 32)
                throw new IOException();

            min = reader.ReadDouble();
            step = reader.ReadDouble();
            pixelsPerUInt = 32 / bitsPerPixel;
            // Rejects records whose words cannot hold every cell at this bit depth.
            if ((long)length * pixelsPerUInt < (long)tileSize * tileSize)
                throw new IOException();
        }

        public double this[int x, int y]
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
            get
            {
                // return pixel
                if (bitsPerPixel == 0) return double.NaN; // All NaNs, no data was stored.
                // 32-bit codes are read whole because 1 << 32 on an int shifts by 0 in C#, which
                // would make the mask 0. Here x is the column and y the row, matching the row ×
                // tileSize + column order used when packing.
                var value = bitsPerPixel == 32 ? data[y * this.tileSize + x] : (data[(y * this.tileSize + x) / pixelsPerUInt] >> (bitsPerPixel * ((y * this.tileSize + x) % pixelsPerUInt))) & ((1 << bitsPerPixel) - 1);
                // 0 is special value.
                return value == 0 ? double.NaN : min + step * (value - 1);
            }
        }

        public bool IsAllNaNs => data == null;

        public int MemoryUsed => data.Length + 24 + 12;

        /// <summary>
        /// Writes the word count, the raw words, bit depth, min and step, in the order
        /// Tile(BinaryReader) reads them; an all-NaN tile writes only a 0 length.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            var length = data == null ? 0 : data.Length;
            writer.Write(length);
            if (length == 0)
                return;

            var bytes = new byte[length * 4];
            Buffer.BlockCopy(data, 0, bytes, 0, bytes.Length);
            writer.Write(bytes);
            writer.Write(bitsPerPixel);
            writer.Write(min);
            writer.Write(step);
        }
    }
}

/// <summary>
/// Builds a PackedGrid from scattered points by snapping each distinct X and Y to a column and a
/// row index.
/// </summary>
public static class PackedGridFactory
{
    /// <param name="xGridSpacing">The desired spacing in meters between grid points in the X dimension</param>
    /// <param name="yGridSpacing">The desired spacing in meters between grid points in the Y dimension</param>
    public static PackedGrid CreateInMemoryFromPoints(IEnumerable<Point3D> points, double xGridSpacing, double yGridSpacing, double precision, IVerticalCrs verticalCrs, double exaggeration = 1)
    {
        // Used as sets of distinct coordinates first, then refilled to map each coordinate to its
        // index.
        var xs = new Dictionary<double, int>();
        var ys = new Dictionary<double, int>();
        var minZ = double.MaxValue;
        var maxZ = double.MinValue;
        // Points with NaN X are skipped here and again when rows are filled.
        foreach (var p in points)
            if (!double.IsNaN(p.X))
            {
                xs[p.X] = 1;
                ys[p.Y] = 1;
                if (minZ > p.Z)
                    minZ = p.Z;

                if (maxZ < p.Z)
                    maxZ = p.Z;
            }

        var orderedXValues = xs.Keys.OrderBy(k => k).ToArray();
        var xGridAlignedSpacing = xGridSpacing;
        xs.Clear();
        // Each distinct coordinate snaps to the nearest multiple of the spacing from the smallest
        // one: with spacing 1, X values 0, 1.02 and 2 map to columns 0, 1, 2, while 0.98 and 1.02
        // would share column 1 and the later point in the sequence wins.
        foreach (var v in orderedXValues)
            xs.Add(v, (int)Math.Round((v - orderedXValues[0]) / xGridAlignedSpacing));

        // With no usable points, Max on the empty values throws InvalidOperationException.
        var xCount = xs.Values.Max() + 1;

        var orderedYValues = ys.Keys.OrderBy(k => k).ToArray();
        var yGridAlignedSpacing = yGridSpacing;
        ys.Clear();
        foreach (var v in orderedYValues)
            ys.Add(v, (int)Math.Round((v - orderedYValues[0]) / yGridAlignedSpacing));

        var yCount = ys.Values.Max() + 1;

        // Window height in rows, at least 160 and otherwise about 300 MiB of doubles: for 10,000
        // columns that is 314572800 / 80000 = 3932 rows.
        var rowsToKeepInMemory = Math.Max(10 * 16, 300 * 1024 * 1024 / (xCount * sizeof(double)));
        var data = Enumerable.Range(0, rowsToKeepInMemory).Select(y => Enumerable.Repeat(double.NaN, xCount).ToArray()).ToArray();
        // Starts one window before row 0, so the first request triggers a load.
        var dataStartRow = -rowsToKeepInMemory;

        return new(
            precision,
            xCount,
            yCount,
            xs.Keys.Min(v => v),
            ys.Keys.Min(v => v),
            xGridAlignedSpacing,
            yGridAlignedSpacing,
            rowIndex =>
            {
                // A new window loads whenever the requested row passes the current one, so rows
                // must be requested in non-decreasing order, as the public row constructor does.
                // Each load enumerates points again, so the sequence must be re-enumerable.
                if (rowIndex >= dataStartRow + rowsToKeepInMemory)
                {
                    foreach (var t in data)
                    {
                        for (var j = 0; j < t.Length; j++)
                            t[j] = double.NaN;
                    }

                    dataStartRow = Math.Max(0, rowIndex);
                    foreach (var p in points)
                    {
                        if (!double.IsNaN(p.X))
                        {
                            var i = ys[p.Y];
                            // Only points whose row falls inside the window are written, with Z
                            // multiplied by exaggeration.
                            if (i >= dataStartRow && i < dataStartRow + rowsToKeepInMemory)
                                data[i - dataStartRow][xs[p.X]] = p.Z * exaggeration;
                        }
                    }
                }

                // The returned array is the cached row itself; the grid constructor copies it into
                // its band buffer before making the next call.
                return data[rowIndex - dataStartRow];
            },
            verticalCrs);
    }

    /// <param name="xGridSpacing">The desired spacing in meters between grid points in the X dimension</param>
    /// <param name="yGridSpacing">The desired spacing in meters between grid points in the Y dimension</param>
    /// <param name="verticalCrs">The vertical CRS</param>
    public static Task<PackedGrid> CreateInMemoryFromPointsAsync(IEnumerable<Point3D> points, double xGridSpacing, double yGridSpacing, double precision, IVerticalCrs verticalCrs, double exaggeration = 1)
    {
        // Runs the synchronous build on a thread-pool thread, where points is also enumerated.
        return Task.Run(() => CreateInMemoryFromPoints(points, xGridSpacing, yGridSpacing, precision, verticalCrs, exaggeration));
    }
}
