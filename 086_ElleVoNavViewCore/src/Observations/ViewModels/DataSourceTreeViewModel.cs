using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ElleVo.Common.ViewModel;

namespace ElleVo.NavViewCore.Observations.ViewModels;

/// <summary>
/// Check-box tree node over one data source and its children. The check state stays tri-state
/// consistent: a parent is true when every child is checked, false when every child is unchecked,
/// and null when they are mixed.
/// </summary>
public class DataSourceTreeViewModel : BindableObject
{
    private readonly DataSource dataSource;
    private readonly List<DataSourceTreeViewModel> children;
    private bool? isChecked;
    private bool reentrancyCheck;

    public DataSourceTreeViewModel(DataSource dataSource)
    {
        this.dataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
        isChecked = false;
        IsEnabled = true;
        children = new List<DataSourceTreeViewModel>();
    }

    /// <summary>
    /// Builds the whole subtree from the data source's children as they are now. Calling it again
    /// rebuilds the subtree.
    /// </summary>
    public void Initialize()
    {
        foreach (var child in children)
        {
            child.PropertyChanged -= OnChildPropertyChanged;
            child.ChildSelectionChanged -= OnChildSelectionChanged;
        }

        children.Clear();

        foreach (var childDataSource in dataSource.Children)
        {
            var child = new DataSourceTreeViewModel(childDataSource) { Parent = this };
            child.Initialize();
            child.PropertyChanged += OnChildPropertyChanged;
            child.ChildSelectionChanged += OnChildSelectionChanged;
            children.Add(child);
        }
    }

    /// <summary>
    /// Raised on a node when the check state of any node below it changes; the sender is the node
    /// whose state changed.
    /// </summary>
    public event EventHandler ChildSelectionChanged;

    private void OnChildPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(IsChecked))
        {
            ChildSelectionChanged?.Invoke(sender, EventArgs.Empty);
        }
    }

    private void OnChildSelectionChanged(object sender, EventArgs e)
    {
        ChildSelectionChanged?.Invoke(sender, EventArgs.Empty);
    }

    public Guid Id => dataSource.Id;

    public string Name => dataSource.Name;

    public string Description => dataSource.Description;

    public string FullName => dataSource.FullName;

    public DataSource DataSource => dataSource;

    public DataSourceTreeViewModel Parent { get; private set; }

    public IEnumerable<DataSourceTreeViewModel> Children => children;

    public bool IsEnabled { get; set; }

    /// <summary>
    /// Pre-order walk: this node first, then each child's subtree in turn.
    /// </summary>
    public IEnumerable<DataSourceTreeViewModel> All
    {
        get
        {
            yield return this;

            foreach (var item in children.SelectMany(child => child.All))
            {
                yield return item;
            }
        }
    }

    /// <summary>
    /// An indeterminate (null) node counts as not selected.
    /// </summary>
    public bool IsSelected => isChecked.GetValueOrDefault();

    /// <summary>
    /// Setting it pushes a definite state down to the children and has the parent recompute its
    /// own state from its children.
    /// </summary>
    public bool? IsChecked
    {
        get => isChecked;
        set
        {
            if (isChecked == value || reentrancyCheck)
            {
                return;
            }

            // The guard stays set while children and parent are updated, so a parent pushing a
            // value back down to this node meanwhile is ignored.
            reentrancyCheck = true;
            isChecked = value;
            UpdateCheckState();
            RaisePropertyChanged();
            reentrancyCheck = false;
        }
    }

    /// <summary>
    /// Sets the state with no propagation to parent or children and no change notification, for
    /// restoring a saved selection.
    /// </summary>
    public void SetIsChecked(bool? value)
    {
        isChecked = value;
    }

    /// <summary>
    /// The state that the children give: a leaf gives its own state; true if every child is
    /// checked, false if every child is unchecked, otherwise null.
    /// </summary>
    public bool? DetermineCheckState()
    {
        if (children.Count == 0)
        {
            return isChecked;
        }

        if (children.All(x => x.IsChecked == true))
        {
            return true;
        }

        if (children.All(x => x.IsChecked == false))
        {
            return false;
        }

        return null;
    }

    private void UpdateCheckState()
    {
        if (isChecked.HasValue)
        {
            foreach (var child in children)
            {
                child.IsChecked = isChecked;
            }
        }

        if (Parent != null)
        {
            Parent.IsChecked = Parent.DetermineCheckState();
        }
    }

    public override string ToString()
    {
        return Name;
    }
}
