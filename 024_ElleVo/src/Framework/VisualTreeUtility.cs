using System.Windows;
using System.Windows.Media;


namespace ElleVo.Framework
{
  /// <summary>
  /// Helpers for walking the WPF visual tree.
  /// </summary>
  public static class VisualTreeUtility
  {
    /// <summary>
    /// Finds a parent of a given item on the visual tree.
    /// </summary>
    /// <typeparam name="T">The type of the queried item.</typeparam>
    /// <param name="child">A direct or indirect child of the
    /// queried item.</param>
    /// <returns>The first parent item that matches the submitted
    /// type parameter. If not matching item can be found, a null
    /// reference is being returned.</returns>
    public static T FindParent<T>(DependencyObject child)
      where T : DependencyObject
    {
      // Only visual parents are followed; logical-only parents such as popup owners are not found.
      DependencyObject parentObject = VisualTreeHelper.GetParent(child);

      //we’ve reached the end of the tree
      if (parentObject == null) return null;
      // Returns the nearest ancestor of type T, not the child itself even if it matches.
      T parent = parentObject as T;

      if (parent != null)
      {
        return parent;
      }
      else
      {
        //use recursion to proceed with next level
        return FindParent<T>(parentObject);
      }
    }

  }
}
