/*
 * Axis-aligned rectangle given by its minimum and maximum corners, with width and height derived
 * from them.
 */
namespace ElleVo.Common.SparseGrids;

public class Range2D
{
  /// <summary>
  /// All-NaN range; callers such as EnumerateBinsInArea treat it as no area limit.
  /// </summary>
  public static readonly Range2D Undefined = new(double.NaN, double.NaN, double.NaN, double.NaN);

  public Range2D(double minX, double minY, double maxX, double maxY)
  {
    MinX = minX;
    MinY = minY;
    MaxX = maxX;
    MaxY = maxY;
  }

  public double MinX { get; }
  public double MinY { get; }
  public double MaxX { get; }
  public double MaxY { get; }

  public double Width => MaxX - MinX;
  public double Height => MaxY - MinY;

  public bool IsUndefined => double.IsNaN(MinX) || double.IsNaN(MinY) || double.IsNaN(MaxX) || double.IsNaN(MaxY);
}
