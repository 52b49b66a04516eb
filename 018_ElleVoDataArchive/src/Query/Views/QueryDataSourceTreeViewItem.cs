using ElleVo.Common.ViewModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ElleVo.DataArchive.Query.Views
{
  /// <summary>
  /// A TreeViewItem particularized for the QueryDataSource class, which
  /// exposes Id, IsSelectable, and All properties.
  /// </summary>
  internal class QueryDataSourceTreeViewItem : BindableObject
  {
    /// <summary>
    /// Constructs a new QueryDataSourceTreeViewItem with the specified dataObject.
    /// </summary>
    /// <param name="dataSource"></param>
    public QueryDataSourceTreeViewItem(Models.QueryDataSource dataSource)
    {
      QueryDataSource = dataSource;
      Children = new ObservableCollection<QueryDataSourceTreeViewItem>();
    }

    /// <summary>
    /// Replaces children with a new set based on the input list, and sets
    /// the Parent property of each child to this QueryDataSourceTreeViewItem.
    /// </summary>
    /// <param name="children">The collection of children to attach.</param>
    /// <returns>This item.</returns>
    public QueryDataSourceTreeViewItem WithChildren(IEnumerable<QueryDataSourceTreeViewItem> children)
    {
      // ToList takes a snapshot, so a lazy sequence is enumerated once and every child gets this
      // item as Parent; a null argument throws here.
      Children = new ObservableCollection<QueryDataSourceTreeViewItem>(children.ToList());
      if (Children != null)
      {
        foreach (var c in Children)
        {
          // The children's previous Parent is overwritten, and they are not removed from any
          // earlier parent's Children.
          c.Parent = this;
        }
      }
      return this;
    }

    /// <summary>
    /// The id of the contained data object.
    /// </summary>
    public int Id
    {
      get
      {
        // Throws if the item was built with a null data source.
        return QueryDataSource.Id;
      }
    }

    /// <summary>
    /// The data object contained
    /// </summary>
    public Models.QueryDataSource QueryDataSource {get; private set;}

    /// <summary>
    /// The parent item of this view item.
    /// </summary>
    public QueryDataSourceTreeViewItem Parent {get; set;}

    /// <summary>
    /// The child items of this view item.
    /// </summary>
    public ObservableCollection<QueryDataSourceTreeViewItem> Children {get; private set;}

    private bool isSelected;
    public bool IsSelected
    {
      get { return isSelected; }
      set
      {
        // The equality check stops PropertyChanged from being raised when the value is unchanged.
        if (value != isSelected)
        {
          isSelected = value;
          RaisePropertyChanged("IsSelected");
        }
      }
    }

    private bool isExpanded;
    public bool IsExpanded
    {
      get { return isExpanded; }
      set
      {
        if (value != isExpanded)
        {                                              
          isExpanded = value;
          RaisePropertyChanged("IsExpanded");                      
          // Setting the parent only when expanding means collapsing never affects ancestors; the
          // recursion stops at the root or at an ancestor that is already expanded.
          if (isExpanded && Parent != null) // expanding an item also expands all of its ancestors
          {
            Parent.IsExpanded = true;
          }
        }
      }
    }
    /// <summary>
    /// Controls whether or not this item may be selected by the user.
    /// </summary>
    public bool IsSelectable { get; set; }

    /// <summary>
    /// This child and all of its descendents.
    /// </summary>
    public IEnumerable<QueryDataSourceTreeViewItem> All
    {
      get
      {
        yield return this;
        // Depth-first pre-order: an item comes before its descendants, and siblings keep their
        // Children order; a cycle through Children would never end.
        foreach (var child in Children)
        {
          foreach (var c in child.All)
          {
            yield return c;
          }
        }
      }
    }
  }
}
