/*
 * Describes one grid bin as its rectangle plus whether any point has fallen into it.
 */
using System.Windows;

namespace ElleVo.Common.SparseGrids;

public class CoverageMapBinData : Range2D
{
  public CoverageMapBinData(bool isCovered, double minX, double minY, double maxX, double maxY)
    : base(minX, minY, maxX, maxY)
  {
    IsCovered = isCovered;
  }

  public bool IsCovered { get; }
}
