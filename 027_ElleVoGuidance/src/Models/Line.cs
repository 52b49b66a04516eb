using System;
using System.Collections.Generic;
using ElleVo.Common.Units;

namespace ElleVo.Guidance.Models
{
  public class LineNode : Common.Interfaces.IUniqueName
  {
    public Guid Id { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public System.Windows.Media.Media3D.Point3D Point3D { get; set; }
  }

  /// <summary>
  /// Line is a collection of <see cref="System.Windows.Media.Media3D.Point3D"/>
  /// </summary>
  public class Line : IGuidanceLine
  {
    /// <summary>
    /// When set, this provider takes precedence over the stored nodes.
    /// </summary>
    private Func<IList<System.Windows.Media.Media3D.Point3D>> getPointsFunc;
    private IList<System.Windows.Media.Media3D.Point3D> nodes;

    public Line()
    {
      nodes = new List<System.Windows.Media.Media3D.Point3D>();
    }

    public IList<System.Windows.Media.Media3D.Point3D> Nodes
    {
      // The provider wins when it is set and returns non-null; otherwise the stored list is
      // returned.
      get { return getPointsFunc?.Invoke() ?? nodes; }
    }

    /// <summary>
    /// A null list is ignored and the current nodes are kept. Storing a list clears any provider so
    /// the stored nodes become visible again.
    /// </summary>
    public void ReplaceNodes(IList<System.Windows.Media.Media3D.Point3D> items)
    {
      if (items == null)
        return;
      nodes = items;
      getPointsFunc = null;
    }

    /// <summary>
    ///   <para>
    ///     This method allows us to compare points and when they differ, update the Nodes collection directly.  When the
    ///     Nodes collection is updated directly, we do not need to recreate the host (Billboard or Tube) entities.
    ///   </para>
    ///   <para>
    ///     When the compared points are equal, nothing is updated.  To update, the calling code should set the collection to
    ///     null and ensure that the getPointsFunc is set.
    ///   </para>
    ///   <para>
    ///     returns true if the line points were updated, false otherwise.
    ///   </para>
    /// </summary>
    public bool ReplaceNodesIfDifferent(List<System.Windows.Media.Media3D.Point3D> items, Length tolerance)
    {
      // A count mismatch, or having no stored list, always replaces the nodes. items must not be
      // null here, or the Count check throws.
      if (nodes == null || nodes.Count != items.Count)
      {
        ReplaceNodes(items);
        return true;
      }

      for (var i = 0; i < items.Count; ++i)
      {
        var item = items[i];
        // Compares against the stored list even when a provider is set, since the loop reads nodes
        // directly.
        var vector = nodes[i] - item;

        // A NaN distance counts as different, so invalid coordinates always force a replace.
        // Points exactly at the tolerance are kept. For example, with a tolerance of 0.05, a 0.05
        // shift keeps the old nodes and a 0.06 shift replaces them.
        if (double.IsNaN(vector.Length) || vector.Length > tolerance.Projected2DValue)
        {
          ReplaceNodes(items);
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Sets the provider without touching the stored nodes. A later ReplaceNodes clears the
    /// provider again.
    /// </summary>
    public void UpdateLine(Func<IList<System.Windows.Media.Media3D.Point3D>> getPoints)
    {
      this.getPointsFunc = getPoints;
    }
  }
}
