using System.Collections.Generic;
using System.Linq;
using ElleVo.DataArchive.Query.Models;

namespace ElleVo.DataArchive.Query.Views
{
  /// <summary>
  /// Builds tree-organized lists of objects for display, and
  /// supports creating a flattened list of those. Specialized for the QueryDataSource class
  /// and the QueryDataSourceTreeViewItem class.
  /// </summary>
  class HierarchyBuilder
  {
    /// <summary>
    /// Builds a tree structure based on the input data objects, and return a
    /// list of the tree top-levels (those with no parents in the tree).
    /// </summary>
    /// <param name="actualObjects">the objects to build into the tree.</param>
    /// <returns></returns>
    public static IList<QueryDataSourceTreeViewItem> BuildHierarchy(IList<QueryDataSource> actualObjects)
    {
      //Build the whole tree that contains actual objects.
      var wrappedObjects = actualObjects.WithParents().ToList();

      // transform list of resources into Dictionary of Id / QueryDataSourceTreeViewItems
      var dictionary = new Dictionary<int, QueryDataSourceTreeViewItem>();
      // Matching is by Id, so when several data sources share an Id, only the first in set order
      // gets a tree item.
      foreach (var item in wrappedObjects)
      {
        if (!dictionary.ContainsKey(item.Id))
        {
          dictionary.Add(item.Id, new QueryDataSourceTreeViewItem(item));
        }
      }

      // walk Dictionary to build hierarchies of QueryDataSourceTreeViewItems
      foreach (var item in dictionary.Values)
      {
        QueryDataSourceTreeViewItem parentItem;
        // A data source whose parent Id has no entry stays a top-level item instead of being
        // dropped.
        if (item.QueryDataSource.Parent != null 
          && dictionary.TryGetValue(item.QueryDataSource.Parent.Id, out parentItem))
        {
          item.Parent = parentItem;
          parentItem.Children.Add(item);
        }
      }

      // mark items in the tree that should be selectable
      foreach (var item in actualObjects)
      {
        // Only the sources passed in become selectable; ancestors added only to complete the tree
        // stay unselectable.
        dictionary[item.Id].IsSelectable = true;
      }

      // return top-levels of the tree
      return dictionary.Values.Where(x => x.Parent == null).ToList();
    }

    /// <summary>
    /// Flattens the hierarchical QueryDataSourceTreeViewItem into a simple list, preserving
    /// the order of the items and their children. Skips nulls in the
    /// input list.
    /// </summary>
    /// <param name="items"></param>
    /// <returns></returns>
    public static IEnumerable<QueryDataSourceTreeViewItem> Flatten(IList<QueryDataSourceTreeViewItem> items)
    {
      // Top-level order is kept, and each tree is listed depth-first from its root; the sequence
      // is lazy, so changes to the trees before enumeration are seen.
      return items.Where(item => item != null).SelectMany(item => item.All);
    }
  }
}
