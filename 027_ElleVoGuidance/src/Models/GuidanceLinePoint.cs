using ElleVo.Common.Interfaces;

namespace ElleVo.Guidance.Models
{
  /// <summary>
  /// "helper" class for creating other derived instance of <see cref="GuidancePoint"/>
  /// </summary>
  public abstract class LineNodeGuidancePointBase : GuidancePoint
  {
    /// <summary>
    /// Returns null for a null node instead of throwing. The result is always the concrete
    /// LineNodeGuidancePoint type.
    /// </summary>
    internal static LineNodeGuidancePointBase Create(LineNode node)
    {
      if (node == null)
        return null;
      else
        return new LineNodeGuidancePoint(node);
    }

    public LineNodeGuidancePointBase(LineNode node) : base(node)
    {
    }
  }

  /// <summary>
  /// A specific instance for <see cref="GuidancePoint"/> to use as part of a line
  /// </summary>
  public class LineNodeGuidancePoint : LineNodeGuidancePointBase
  {
    public LineNodeGuidancePoint(LineNode node) : base(node)
    {
    }
  }
}
