/*
 * Aggregates float values per bin of a sparse grid, keeping in each bin a running value and a
 * point count packed into one ulong. AddPoint combines a new value with the bin's stored one as a
 * minimum, a maximum or a running mean. Save and Load write and read the grid as tagged binary
 * whose clusters are Deflate-compressed in blocks. SerializeToEsriAsciiGrid exports a chosen
 * rectangle as an ESRI ASCII raster.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Runtime.InteropServices;
using System.Windows;

namespace ElleVo.Common.SparseGrids;

public class HeatMap : SparseGrid<HeatMapBinData, ulong[]>
{
  private const string SerializationTag = "HeatMap.v001";

  public HeatMap(double binSize, HeatMapBinAggregation binAggregation)
    : base(binSize)
  {
    BinAggregation = binAggregation;
  }

  private HeatMap(double binSize, HeatMapBinAggregation binAggregation, int clusterWidthHeightNumberOfBins, Point dataOrigin, IEnumerable<KeyValuePair<uint, ulong[]>> clusters)
    : base(binSize, clusterWidthHeightNumberOfBins, dataOrigin, clusters)
  {
    BinAggregation = binAggregation;
  }

  /// <summary>
  /// Fixed at construction and written with the data, so a loaded map aggregates new points the
  /// same way.
  /// </summary>
  public HeatMapBinAggregation BinAggregation { get; }

  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
  protected override ulong[] CreateNewCluster(int numberOfElements)
  {
    return new ulong[numberOfElements];
  }

  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
  protected override bool IsBinEmpty(ulong[] cluster, int binIndexInCluster)
  {
    // A bin is empty while its count is zero; a new all-zero cluster unpacks to value 0 and count
    // 0 in every bin.
    return BinStorageConversionHelper.UnpackData(cluster[binIndexInCluster]).Item2 == 0;
  }

  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
  protected override HeatMapBinData GetBin(ulong[] cluster, int binIndexInCluster, double minX, double minY, double maxX, double maxY)
  {
    var unpackedData = BinStorageConversionHelper.UnpackData(cluster[binIndexInCluster]);
    // AddPoint never raises a count above uint.MaxValue / 2, which equals int.MaxValue, so the
    // cast fits for counts it produced.
    return new HeatMapBinData(unpackedData.Item1, (int)unpackedData.Item2, minX, minY, maxX, maxY);
  }

  public void AddPoint(Point point, float value)
  {
    AddPoint(point.X, point.Y, value);
  }

  public void AddPoint(double x, double y, float value)
  {
    if (!CheckPointInRangeAndGetClusterAndBinIndex(x, y, out var cluster, out var binIndexInCluster))
    {
      return;
    }

    var oldValue = BinStorageConversionHelper.UnpackData(cluster[binIndexInCluster]);
    // Once the count reaches uint.MaxValue / 2, further points for that bin are dropped without
    // changing the version.
    if (oldValue.Item2 >= uint.MaxValue / 2)
    {
      return; // check to prevent overflow of uint count
    }

    uint count = oldValue.Item2 + 1;
    float newValue;
    if (oldValue.Item2 == 0)
    {
      newValue = value;
    }
    else
    if (BinAggregation == HeatMapBinAggregation.Min)
    {
      newValue = Math.Min(oldValue.Item1, value);
    }
    else
    if (BinAggregation == HeatMapBinAggregation.Max)
    {
      newValue = Math.Max(oldValue.Item1, value);
    }
    else
    {
      // Any other mode keeps a running mean, computed in double: old mean 4, count 3 and new value
      // 8 give (8 + 4 * 3) / 4 = 5.
      newValue = (float)((value + (double)oldValue.Item1 * oldValue.Item2) / count);
    }

    cluster[binIndexInCluster] = BinStorageConversionHelper.PackData(newValue, count);

    // Each accepted point bumps the version, even when Min or Max leaves the value unchanged.
    DataVersion++;
  }

  public override void Save(System.IO.Stream stream)
  {
    GetBaseSerializationData(out var binSize, out var clusterWidthHeightNumberOfBins, out var dataOrigin, out var clusters, out var dataVersion);
    using (var bw = new System.IO.BinaryWriter(stream, new System.Text.UTF8Encoding(false, true), leaveOpen: true))
    {
      // Raw ASCII tag bytes with no length prefix, so Load reads a fixed number of bytes to match
      // them.
      bw.Write(System.Text.Encoding.ASCII.GetBytes("<" + SerializationTag + ">"));
      bw.Write(binSize);
      bw.Write((byte)BinAggregation);
      bw.Write((byte)clusterWidthHeightNumberOfBins);
      bw.Write(dataOrigin.X);
      bw.Write(dataOrigin.Y);
      bw.Write(dataVersion);

      bw.Write(clusters.Length);

      //  write clusters compressed in blocks of 30 clusters
      //  each new compression block is preceeded by the length of the compressed data
      //  to enable the reader to read the data in chunks
      //
      const byte numberOfClustersInCompressionBuffer = 30;
      bw.Write(numberOfClustersInCompressionBuffer);
      System.IO.MemoryStream? compressedDataStream = null;
      System.IO.BinaryWriter? compressedBw = null;
      // The loop runs one step past the last cluster so the final partial block is flushed; 65
      // clusters give blocks of 30, 30 and 5, and zero clusters write no block.
      for (var ix = 0; ix <= clusters.Length; ix++)
      {
        if (ix % numberOfClustersInCompressionBuffer == 0 || ix == clusters.Length)
        {
          if (compressedBw != null)
          {
            // Disposing the writer finishes the Deflate stream, which was opened leaving the
            // memory stream open, so Position then holds the full compressed length.
            compressedBw.Dispose();
            bw.Write((int)compressedDataStream!.Position);
            bw.Write(compressedDataStream.GetBuffer(), 0, (int)compressedDataStream.Position);
            compressedDataStream.Dispose();
          }
          if (ix == clusters.Length)
          {
            break;
          }

          compressedDataStream = new System.IO.MemoryStream();
          compressedBw = new System.IO.BinaryWriter(new System.IO.Compression.DeflateStream(compressedDataStream, System.IO.Compression.CompressionLevel.Optimal, true));
        }

        var cluster = clusters[ix];
        if (cluster.Value.Length != clusterWidthHeightNumberOfBins * clusterWidthHeightNumberOfBins)
        {
          throw new DataException("Invalid cluster size");
        }

        compressedBw!.Write(cluster.Key);
        foreach (var value in cluster.Value)
        {
          compressedBw.Write(value);
        }

      }

      // The closing tag is the self-closing form, one byte longer than the opening one, which Load
      // checks by reading Length + 3 bytes.
      bw.Write(System.Text.Encoding.ASCII.GetBytes("<" + SerializationTag + "/>"));
    }
  }

  public static HeatMap Load(System.IO.Stream stream)
  {
    using var sr = new System.IO.BinaryReader(stream, new System.Text.UTF8Encoding(), leaveOpen: true);
    if (System.Text.Encoding.ASCII.GetString(sr.ReadBytes(SerializationTag.Length + 2)) != "<" + SerializationTag + ">")
    {
      throw new System.IO.IOException("Invalid data");
    }

    var binSize = sr.ReadDouble();
    var binAggregation = (HeatMapBinAggregation)sr.ReadByte();
    var clusterWidthHeightNumberOfBins = sr.ReadByte();
    var dataOrigin = new Point(sr.ReadDouble(), sr.ReadDouble());
    var dataVersion = sr.ReadInt64();
    
    var numberOfClusters = sr.ReadInt32();
    var numberOfClustersInBuffer = sr.ReadByte();
    // Reused for every block and only grown when a block is larger, so it ends up sized by the
    // biggest block.
    byte[] compressedDataBuffer = new byte[10000];
    System.IO.BinaryReader? compressedDataReader = null;

    // The cluster sequence is lazy; the stream is read only while the constructor enumerates it,
    // which must finish before the closing tag is checked.
    var heatMap = new HeatMap(binSize, binAggregation, clusterWidthHeightNumberOfBins, dataOrigin,
      Enumerable.Range(0, numberOfClusters).Select(ix =>
      {
        // A new block starts every numberOfClustersInBuffer clusters, matching Save: with 30 per
        // block, clusters 0, 30 and 60 each first read a length and a compressed block.
        if (ix % numberOfClustersInBuffer == 0)
        {
          compressedDataReader?.Dispose();
          int size = sr.ReadInt32();
          if (compressedDataBuffer.Length < size)
          {
            Array.Resize(ref compressedDataBuffer, size);
          }

          // Read may return fewer bytes than requested; any shortfall is reported as an
          // IOException.
          if (size != sr.Read(compressedDataBuffer, 0, size))
          {
            throw new System.IO.IOException("Error reading HeatMap data");
          }

          compressedDataReader = new System.IO.BinaryReader(new System.IO.Compression.DeflateStream(new System.IO.MemoryStream(compressedDataBuffer, 0, size), System.IO.Compression.CompressionMode.Decompress));
        }

        var key = compressedDataReader!.ReadUInt32();
        var value = new ulong[clusterWidthHeightNumberOfBins * clusterWidthHeightNumberOfBins];
        for (int vx = 0; vx < value.Length; vx++)
        {
          value[vx] = compressedDataReader.ReadUInt64();
        }
        return new KeyValuePair<uint, ulong[]>(key, value);
      }));

    // Releases the last block's reader, which the loop only disposes when a next block starts.
    compressedDataReader?.Dispose();

    if (System.Text.Encoding.ASCII.GetString(sr.ReadBytes(SerializationTag.Length + 3)) != "<" + SerializationTag + "/>")
    {
      throw new System.IO.IOException("Invalid data");
    }

    heatMap.DataVersion = dataVersion;
    return heatMap;
  }

  public static HeatMap DeserializeFromBytes(byte[] buffer)
  {
    using var ms = new System.IO.MemoryStream(buffer);
    return Load(ms);
  }
  
  [StructLayout(LayoutKind.Explicit)]
  private struct BinStorageConversionHelper
  {
    /// <summary>
    /// Explicit layout overlays the float and the count on the ulong: the float takes bytes 0 to 3
    /// and the count bytes 4 to 7, so packing and unpacking are plain field reinterpretations.
    /// </summary>
    [FieldOffset(0)]
    private float value;

    [FieldOffset(sizeof(uint))]
    private uint count;

    [FieldOffset(0)]
    private ulong packedData;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static ulong PackData(float value, uint count)
    {
      var conversionHelper = new BinStorageConversionHelper();
      conversionHelper.value = value;
      conversionHelper.count = count;
      return conversionHelper.packedData;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static (float, uint) UnpackData(ulong packedData)
    {
      var conversionHelper = new BinStorageConversionHelper { packedData = packedData };
      return (conversionHelper.value, conversionHelper.count);
    }
  }

  public void SerializeToEsriAsciiGrid(System.IO.Stream stream, Range2D range)
  {
    using var sw = new System.IO.StreamWriter(stream);
    // Grid size comes from the rectangle and bin size, rounded: a 10 by 6 area with bin size 2
    // gives 3 rows and 5 columns.
    var numberOfRows = (int)Math.Round(range.Height / BinSize);
    var numberOfCols = (int)Math.Round(range.Width / BinSize);
    float[,] values = new float[numberOfRows, numberOfCols];
    for (var rowIx = 0; rowIx < numberOfRows; rowIx++)
    {
      for (var colIx = 0; colIx < numberOfCols; colIx++)
      {
        values[rowIx, colIx] = -9999f; // default value if no data at this location
      }
    }

    // Enumeration also yields bins that only overlap or touch the area, and the bounds check below
    // drops those that map outside the grid.
    foreach (var bin in EnumerateBinsInArea(range))
    {
      var binColIx = (int)Math.Floor((bin.MinX - range.MinX) / BinSize);
      // ESRI grids list the northernmost row first, so rows are flipped: with 5 rows and range
      // MinY 0, a bin starting at y 8 lands in row 5 - 1 - 4 = 0.
      var binRowIx = numberOfRows - 1 - (int)Math.Floor((bin.MinY - range.MinY) / BinSize);
      if (binRowIx >= 0 && binRowIx < numberOfRows && binColIx >= 0 && binColIx < numberOfCols)
      {
        values[binRowIx, binColIx] = bin.Count > 0 ? bin.Value : -9999f; // store value or use -9999 for empty bins
      }
    }
    
    // Header keywords of the ESRI ASCII grid format, with the lower-left corner of the range as
    // the grid origin.
    sw.WriteLine($"ncols {numberOfCols}");
    sw.WriteLine($"nrows {numberOfRows}");
    sw.WriteLine($"xllcorner {range.MinX}");
    sw.WriteLine($"yllcorner {range.MinY}");
    sw.WriteLine($"cellsize {BinSize}");
    sw.WriteLine($"NODATA_value {-9999}");
    for (var rowIx = 0; rowIx < numberOfRows; rowIx++)
    {
      for (var colIx = 0; colIx < numberOfCols; colIx++)
      {
        sw.Write(values[rowIx, colIx]);
        if (colIx < numberOfCols - 1)
        {
          sw.Write(" ");
        }
      }

      sw.WriteLine();
    }
  }
}
