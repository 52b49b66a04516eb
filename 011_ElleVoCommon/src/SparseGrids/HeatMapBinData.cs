/*
 * One heat map bin: its rectangle, the aggregated value of its points and their count.
 */
using System.Windows;

namespace ElleVo.Common.SparseGrids;

public class HeatMapBinData : Range2D
{
  public HeatMapBinData(float value, int count, double minX, double minY, double maxX, double maxY)
    : base(minX, minY, maxX, maxY)
  {
    Value = value;
    Count = count;
  }

  public float Value { get; }
  public int Count { get;  }
}
