/*
 * Records which bins of a sparse grid have been hit at least once, storing one bit per bin in a
 * BitArray per cluster. AddPoint maps a point to its cluster and bit through the base class. Save
 * writes the grid as tagged binary with each cluster packed into bytes. Load reads that layout
 * back, rebuilding the grid through the private constructor before it checks the closing tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Data;
using System.Windows;

namespace ElleVo.Common.SparseGrids;

public class CoverageMap : SparseGrid<CoverageMapBinData, BitArray>
{
  private const string SerializationTag = "CoverageMap.v001";

  public CoverageMap(double binSize)
    : base(binSize)
  { }

  private CoverageMap(double binSize, int clusterWidthHeightNumberOfBins, Point dataOrigin, IEnumerable<KeyValuePair<uint, BitArray>> clusters)
    : base(binSize, clusterWidthHeightNumberOfBins, dataOrigin, clusters)
  { }

  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
  protected override BitArray CreateNewCluster(int numberOfElements)
  {
    return new BitArray(numberOfElements);
  }

  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
  protected override bool IsBinEmpty(BitArray cluster, int binIndexInCluster)
  {
    // A set bit means covered, so freshly created all-false clusters contain no bins.
    return !cluster[binIndexInCluster];
  }

  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
  protected override CoverageMapBinData GetBin(BitArray cluster, int binIndexInCluster, double minX, double minY, double maxX, double maxY)
  {
    return new CoverageMapBinData(cluster[binIndexInCluster], minX, minY, maxX, maxY);
  }

  public void AddPoint(Point point)
  {
    if (!CheckPointInRangeAndGetClusterAndBinIndex(point, out var cluster, out var binIndexInCluster))
    {
      return;
    }

    // Points in an already covered bin change nothing, so DataVersion advances only when a bit
    // actually flips.
    if (cluster[binIndexInCluster])
    {
      return;
    }

    cluster[binIndexInCluster] = true;
    DataVersion++;
  }

  public override void Save(System.IO.Stream stream)
  {
    GetBaseSerializationData(out var binSize, out var clusterWidthHeightNumberOfBins, out var dataOrigin, out var clusters, out var dataVersion);
    using (var bw = new System.IO.BinaryWriter(stream, new System.Text.UTF8Encoding(false, true), leaveOpen: true))
    {
      // BinaryWriter writes the tag as a length-prefixed string, which Load reads back with
      // ReadString.
      bw.Write("<" + SerializationTag + ">");
      bw.Write(binSize);
      // Stored as one byte; the base class always reports 20 here, so it fits.
      bw.Write((byte)clusterWidthHeightNumberOfBins);
      bw.Write(dataOrigin.X);
      bw.Write(dataOrigin.Y);
      bw.Write(dataVersion);

      bw.Write(clusters.Length);

      foreach (var cluster in clusters)
      {
        bw.Write(cluster.Key);
        if (cluster.Value.Length != clusterWidthHeightNumberOfBins * clusterWidthHeightNumberOfBins)
        {
          throw new DataException("Invalid cluster size");
        }

        // One bit per bin rounded up to whole bytes: 20 x 20 = 400 bits gives (400 - 1) / 8 + 1 =
        // 50 bytes per cluster.
        var targetByteArray = new byte[(cluster.Value.Length - 1) / 8 + 1];
        cluster.Value.CopyTo(targetByteArray, 0);
        bw.Write(targetByteArray);
      }

      bw.Write("</" + SerializationTag + ">");
    }
  }

  public static CoverageMap Load(System.IO.Stream stream)
  {
    using var sr = new System.IO.BinaryReader(stream, new System.Text.UTF8Encoding(), leaveOpen: true);
    if (sr.ReadString() != "<" + SerializationTag + ">")
    {
      throw new System.IO.IOException("Invalid data");
    }

    var binSize = sr.ReadDouble();
    var clusterWidthHeightNumberOfBins = sr.ReadByte();
    var dataOrigin = new Point(sr.ReadDouble(), sr.ReadDouble());
    var dataVersion = sr.ReadInt64();
    var numberOfClusters = sr.ReadInt32();
    // The cluster sequence is lazy and reads from the stream only while the constructor enumerates
    // it, so the closing tag check below must come after construction.
    var coverageMap = new CoverageMap(binSize, clusterWidthHeightNumberOfBins, dataOrigin,
      Enumerable.Range(0, numberOfClusters).Select(ix =>
      {
        var key = sr.ReadUInt32();
        var value = new BitArray(sr.ReadBytes((clusterWidthHeightNumberOfBins * clusterWidthHeightNumberOfBins - 1) / 8 + 1));
        // Trims the array to exactly one bit per bin, dropping any padding bits from the last
        // byte.
        value.Length = clusterWidthHeightNumberOfBins * clusterWidthHeightNumberOfBins;
        return new KeyValuePair<uint, BitArray>(key, value);
      }));

    if (sr.ReadString() != "</" + SerializationTag + ">")
    {
      throw new System.IO.IOException("Invalid data");
    }

    // Restored after construction because the constructor leaves the version at zero.
    coverageMap.DataVersion = dataVersion;
    return coverageMap;
  }

  public static CoverageMap DeserializeFromBytes(byte[] buffer)
  {
    using var ms = new System.IO.MemoryStream(buffer);
    return Load(ms);
  }
}
