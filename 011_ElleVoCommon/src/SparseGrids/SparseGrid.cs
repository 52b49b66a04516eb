/*
 * Base for sparse 2D grids that group square bins into 20 by 20 clusters. A cluster is created
 * only when a point first lands in it and is kept in a concurrent dictionary under a packed 32-bit
 * key. The first point checked fixes the data origin so that it falls near the middle of cluster
 * 0. Later coordinates become bin indices relative to that origin, then cluster indices and a
 * position inside the cluster. Derived grids choose the cluster storage and decide what an empty
 * bin is; this class tracks the bounds of touched bins, enumerates non-empty bins and supplies the
 * fields for serialization.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Windows;

namespace ElleVo.Common.SparseGrids;

public partial interface ISparseGrid
{
  byte[] SerializeToBytes();
}

public abstract class SparseGrid<TBin, TClusterStorage> : ISparseGrid where TBin : Range2D where TClusterStorage : class
{
  /// <summary>
  /// Each cluster holds 20 x 20 = 400 bins, stored row by row.
  /// </summary>
  private const int ClusterWidthHeightNumberOfBins = 20;
  /// <summary>
  /// Cluster indices must fit a signed 16-bit value so they can be packed into one half of the key;
  /// in bins this allows indices from -655360 to 655359 on each axis.
  /// </summary>
  private const int MinClusterIndexSupported = -32768;
  private const int MaxClusterIndexSupported = 32767;
  private const int MinBinIndexSupported = MinClusterIndexSupported * ClusterWidthHeightNumberOfBins;
  private const int MaxBinIndexSupported = MaxClusterIndexSupported * ClusterWidthHeightNumberOfBins + (ClusterWidthHeightNumberOfBins - 1);

  /// <summary>
  /// Key layout: cluster Y index in the upper 16 bits and X in the lower 16, both as two's
  /// complement, so cluster (-1, 2) has key 0x0002FFFF.
  /// </summary>
  private readonly ConcurrentDictionary<uint, TClusterStorage> clusters = new();
  private readonly double clusterSize;

  /// <summary>
  /// Bounds of touched bin indices; they start at 0 and are only widened, never shrunk, except by
  /// Reset.
  /// </summary>
  private int minDataBinIndexX;
  private int minDataBinIndexY;
  private int maxDataBinIndexX;
  private int maxDataBinIndexY;

  /// <summary>
  /// NaN until the first point is checked, which is how CheckPointInRangeAndGetClusterAndBinIndex
  /// knows to fix the origin.
  /// </summary>
  private Point dataOrigin = new(double.NaN, double.NaN);

  public Range2D AllowedDataRange { get; private set; } = Range2D.Undefined;

  protected SparseGrid(double binSize)
  {
    if (binSize <= 0)
    {
      throw new ArgumentException("binSize must be >= 0");
    }

    BinSize = binSize;
    clusterSize = BinSize * ClusterWidthHeightNumberOfBins;
  }

  /// <summary>
  /// Used by Load in derived grids: clusters are taken as given and the bin bounds are rebuilt from
  /// every non-empty bin.
  /// </summary>
  protected SparseGrid(double binSize, int clusterWidthHeightNumberOfBins, Point dataOrigin, IEnumerable<KeyValuePair<uint, TClusterStorage>> clusters)
    : this(binSize)
  {
    if (ClusterWidthHeightNumberOfBins != clusterWidthHeightNumberOfBins)
    {
      throw new ArgumentException("ClusterWidthHeightNumberOfBins not as expected");
    }

    this.dataOrigin = dataOrigin;

    foreach (var cluster in clusters)
    {
      this.clusters[cluster.Key] = cluster.Value;
      var clusterIndexX = (short)(cluster.Key & 0xffff);
      var clusterIndexY = (short)(cluster.Key >> 16);
      for (var binIxInCluster = 0; binIxInCluster < clusterWidthHeightNumberOfBins * clusterWidthHeightNumberOfBins; binIxInCluster++)
      {
        if (!IsBinEmpty(cluster.Value, binIxInCluster))
        {
          var binIndexX = clusterIndexX * ClusterWidthHeightNumberOfBins + binIxInCluster % ClusterWidthHeightNumberOfBins;
          var binIndexY = clusterIndexY * ClusterWidthHeightNumberOfBins + binIxInCluster / ClusterWidthHeightNumberOfBins;

          if (minDataBinIndexX > binIndexX)
          {
            minDataBinIndexX = binIndexX;
          }

          if (minDataBinIndexY > binIndexY)
          {
            minDataBinIndexY = binIndexY;
          }

          if (maxDataBinIndexX < binIndexX)
          {
            maxDataBinIndexX = binIndexX;
          }

          if (maxDataBinIndexY < binIndexY)
          {
            maxDataBinIndexY = binIndexY;
          }
        }
      }
    }
  }

  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
  protected abstract TClusterStorage CreateNewCluster(int numberOfElements);

  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
  protected abstract bool IsBinEmpty(TClusterStorage cluster, int binIndexInCluster);

  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
  protected abstract TBin GetBin(TClusterStorage cluster, int binIndexInCluster, double minX, double minY, double maxX, double maxY);

  public double BinSize { get; }
  public Point DataOrigin => dataOrigin;

  /// <summary>
  /// Returns the range in which data is present in the bins
  /// </summary>
  /// <returns></returns>
  public Range2D GetCurrentDataRange()
  {
    // Bounds are inclusive bin indices, so the maximum edge is one bin further: origin 0, bin size
    // 2 and X indices 3 to 5 give X from 6 to 12.
    return new(dataOrigin.X + minDataBinIndexX * BinSize, dataOrigin.Y + minDataBinIndexY * BinSize,
      dataOrigin.X + (maxDataBinIndexX + 1) * BinSize, dataOrigin.Y + (maxDataBinIndexY + 1) * BinSize);
  }

  public (int, int) GetBinIndex(double x, double y)
  {
    // Floor rather than truncation keeps points just left of or below the origin in bin -1 instead
    // of bin 0.
    var binIndexX = (int)Math.Floor((x - dataOrigin.X) / BinSize);
    var binIndexY = (int)Math.Floor((y - dataOrigin.Y) / BinSize);
    return (binIndexX, binIndexY);
  }

  /// <summary>
  /// Clear all tracked data
  /// </summary>
  public void Reset()
  {
    // Bounds of the data are reset together with the clusters.
    clusters.Clear();
    minDataBinIndexX = 0;
    minDataBinIndexY = 0;
    maxDataBinIndexX = 0;
    maxDataBinIndexY = 0;
    // With the origin undefined again, the next point checked re-anchors the grid.
    dataOrigin = new(double.NaN, double.NaN);
    DataVersion = 0;
  }

  public long DataVersion { get; protected set; }

  protected void RemoveCluster(double x, double y)
  {
    var binIndexX = (int)Math.Floor((x - dataOrigin.X) / BinSize);
    var binIndexY = (int)Math.Floor((y - dataOrigin.Y) / BinSize);
    if (CheckAndGetClusterIndex(binIndexX, binIndexY, out var clusterIndexX, out var clusterIndexY))
    {
      var clusterIndex = ((uint)(ushort)clusterIndexY << 16) | (ushort)clusterIndexX;
      clusters.TryRemove(clusterIndex, out _);
    }
  }

  protected void RemoveCluster(uint clusterKey)
  {
    clusters.TryRemove(clusterKey, out _);
  }

  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
  protected bool CheckPointInRangeAndGetClusterAndBinIndex(Point point, out TClusterStorage cluster, out int binIndexInCluster)
  {
    return CheckPointInRangeAndGetClusterAndBinIndex(point.X, point.Y, out cluster, out binIndexInCluster);
  }

  protected void SetDataOrigin(double x, double y)
  {
    // Places the origin 10 bins before the point's bin: bin size 2 and x = 7.5 give (int)3.75 - 10
    // = -7, so origin x = -14 and the point falls in bin 10 of cluster 0.
    dataOrigin = new(
      BinSize * ((int)(x / BinSize) - (ClusterWidthHeightNumberOfBins / 2)),
      BinSize * ((int)(y / BinSize) - (ClusterWidthHeightNumberOfBins / 2)));
    // The allowed range spans the supported bin indices, with the upper edge 0.99 of a bin past
    // the start of the last bin, so it stays inside that bin.
    AllowedDataRange = new Range2D(dataOrigin.X + MinBinIndexSupported * BinSize, dataOrigin.Y + MinBinIndexSupported * BinSize,
      dataOrigin.X + (MaxBinIndexSupported + 0.99) * BinSize, dataOrigin.Y + (MaxBinIndexSupported + 0.99) * BinSize);
  }

  protected bool CheckPointInRangeAndGetClusterAndBinIndex(double x, double y, out TClusterStorage cluster, out int binIndexInCluster)
  {
    if (double.IsNaN(dataOrigin.X))
    {
      SetDataOrigin(x, y);
    }

    var (binIndexX, binIndexY) = GetBinIndex(x, y);

    return CheckAndGetClusterAndBinIndex(binIndexX, binIndexY, out cluster, out binIndexInCluster);
  }

  protected bool CheckAndGetClusterIndex(int binIndexX, int binIndexY, out int clusterIndexX, out int clusterIndexY)
  {
    // Out-of-range bins are rejected before the bounds are widened, so they never affect the data
    // range.
    if (binIndexX < MinBinIndexSupported || binIndexY < MinBinIndexSupported ||
      binIndexX > MaxBinIndexSupported || binIndexY > MaxBinIndexSupported)
    {
      clusterIndexX = 0;
      clusterIndexY = 0;
      return false;
    }

    if (minDataBinIndexX > binIndexX)
    {
      minDataBinIndexX = binIndexX;
    }

    if (minDataBinIndexY > binIndexY)
    {
      minDataBinIndexY = binIndexY;
    }

    if (maxDataBinIndexX < binIndexX)
    {
      maxDataBinIndexX = binIndexX;
    }

    if (maxDataBinIndexY < binIndexY)
    {
      maxDataBinIndexY = binIndexY;
    }

    // Floor division for negative bins: bin -1 gives (-1 - 20 + 1) / 20 = -1 and bin -21 gives -40
    // / 20 = -2, while bin -20 still lands in cluster -1.
    clusterIndexX = binIndexX >= 0 ? binIndexX / ClusterWidthHeightNumberOfBins : (binIndexX - ClusterWidthHeightNumberOfBins + 1) / ClusterWidthHeightNumberOfBins;
    clusterIndexY = binIndexY >= 0 ? binIndexY / ClusterWidthHeightNumberOfBins : (binIndexY - ClusterWidthHeightNumberOfBins + 1) / ClusterWidthHeightNumberOfBins;

    return true;
  }

  protected bool CheckAndGetClusterAndBinIndex(int binIndexX, int binIndexY, out TClusterStorage cluster, out int binIndexInCluster)
  {
    if (!CheckAndGetClusterIndex(binIndexX, binIndexY, out var clusterIndexX, out var clusterIndexY))
    {
      cluster = default!;
      binIndexInCluster = 0;
      return false;
    }

    var clusterIndex = ((uint)(ushort)clusterIndexY << 16) | (ushort)clusterIndexX;
    // TryGetValue serves the common case without the factory; GetOrAdd then makes concurrent
    // callers for the same key all get the one stored cluster.
    if (!clusters.TryGetValue(clusterIndex, out cluster!))
    {
      cluster = clusters.GetOrAdd(clusterIndex, _ => CreateNewCluster(ClusterWidthHeightNumberOfBins * ClusterWidthHeightNumberOfBins));
    }

    // Row-major offset inside the cluster: bin (-1, 0) is in cluster (-1, 0) at column 19, row 0,
    // giving index 19.
    binIndexInCluster =
      (binIndexY - clusterIndexY * ClusterWidthHeightNumberOfBins) * ClusterWidthHeightNumberOfBins +
      (binIndexX - clusterIndexX * ClusterWidthHeightNumberOfBins);

    return true;
  }

  public IEnumerable<TBin> EnumerateBins()
  {
    return EnumerateBinsInArea(Range2D.Undefined);
  }

  public IEnumerable<TBin> EnumerateBinsInArea(Range2D area)
  {
    bool checkBinsInArea = area.IsUndefined is false;

    // Keys is a snapshot, so clusters removed afterwards are caught by the TryGetValue below and
    // skipped.
    foreach (var clusterIndex in clusters.Keys)
    {
      var clusterIndexX = (short)(clusterIndex & 0xffff);
      var clusterIndexY = (short)(clusterIndex >> 16);
      var clusterOrigin = new Point(dataOrigin.X + clusterIndexX * clusterSize, dataOrigin.Y + clusterIndexY * clusterSize);
      // Bounds tests use strict comparisons, so clusters and bins that only touch the area's edge
      // are still visited.
      if (checkBinsInArea && (clusterOrigin.X > area.MaxX || clusterOrigin.Y > area.MaxY || clusterOrigin.X + clusterSize < area.MinX || clusterOrigin.Y + clusterSize < area.MinY))
      {
        // cluster is out of the area, no need to enumerate bins
        continue;
      }
      if (!clusters.TryGetValue(clusterIndex, out var cluster))
      {
        continue;
      }

      for (var binIndex = 0; binIndex < ClusterWidthHeightNumberOfBins * ClusterWidthHeightNumberOfBins; binIndex++)
      {
        if (!IsBinEmpty(cluster, binIndex))
        {
          var binInClusterIndexX = binIndex % ClusterWidthHeightNumberOfBins;
          var binInClusterIndexY = binIndex / ClusterWidthHeightNumberOfBins;
          var binOrigin = new Point(clusterOrigin.X + binInClusterIndexX * BinSize, clusterOrigin.Y + binInClusterIndexY * BinSize);
          var binEnd = new Point(binOrigin.X + BinSize, binOrigin.Y + BinSize);
          if (checkBinsInArea && (binOrigin.X > area.MaxX || binOrigin.Y > area.MaxY || binEnd.X < area.MinX || binEnd.Y < area.MinY))
          {
            // bin is out of the area, skip it
            continue;
          }

          // The iterator is lazy: bins are read from live clusters as the caller enumerates, not
          // copied up front.
          yield return GetBin(cluster, binIndex, binOrigin.X, binOrigin.Y, binOrigin.X + BinSize, binOrigin.Y + BinSize);
        }
      }
    }
  }

  public byte[] SerializeToBytes()
  {
    using var ms = new System.IO.MemoryStream();
    Save(ms);
    return ms.ToArray();
  }

  protected void GetBaseSerializationData(out double binSize, out int clusterWidthHeightNumberOfBins, out Point dataOrigin, out KeyValuePair<uint, TClusterStorage>[] clusters, out long dataVersion)
  {
    binSize = BinSize;
    clusterWidthHeightNumberOfBins = ClusterWidthHeightNumberOfBins;
    dataOrigin = this.dataOrigin;
    // Snapshot of the key and cluster pairs; the cluster storage itself is shared, not copied.
    clusters = this.clusters.ToArray();
    dataVersion = DataVersion;
  }

  public abstract void Save(System.IO.Stream stream);
}
