/*
 * Wraps a data-source hierarchy item as a tree node with a three-state check box. Initialize
 * builds the child nodes through CreateChild, which initializes each child, so one call on the
 * root builds the whole subtree. Each child's IsChecked changes and its own ChildSelectionChanged
 * events are re-raised as this node's ChildSelectionChanged, so the root reports changes at any
 * depth. Setting IsChecked pushes a definite true or false down to the children and then
 * recomputes the parent from its children. A per-node reentrancy flag stops the child-to-parent
 * write from bouncing back, and SetIsChecked skips all of this.
 */
namespace ElleVo.DataArchive.ViewModels
{
    using ElleVo.Common.ViewModel;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class ArchiveDataSourceTreeViewModel : BindableObject
    {
        private DataModels.DataSource dataSource;
        /// <summary>
        /// Its Value is the wrapped data source and its Children drive Initialize.
        /// </summary>
        private Models.HierarchyBuilder<DataModels.DataSource>.Item item;
        private List<ArchiveDataSourceTreeViewModel> children;
        /// <summary>
        /// Null means the children are mixed, as computed by DetermineCheckState.
        /// </summary>
        private bool? isChecked;
        /// <summary>
        /// True only while this node's IsChecked setter is running its cascade.
        /// </summary>
        private bool reentrancyCheck;

        public ArchiveDataSourceTreeViewModel(Models.HierarchyBuilder<DataModels.DataSource>.Item item)
        {
            this.item = item;
            this.dataSource = item.Value;
            this.isChecked = false;
            this.IsEnabled = true;
            this.children = new List<ArchiveDataSourceTreeViewModel>();
        }

        /// <summary>
        /// Not called by the constructor, so a node has no children until this runs; it rebuilds
        /// the list from item.Children each time.
        /// </summary>
        public void Initialize()
        {
            this.children.Clear();

            foreach (var i in this.item.Children)
            {
                var child = this.CreateChild(i);
                // Parent lets the child recompute this node's state in UpdateCheckState.
                child.Parent = this;
                child.PropertyChanged += this.OnChildPropertyChanged;
                child.ChildSelectionChanged += this.OnChildSelectionChanged;
                children.Add(child);
            }
        }

        public event EventHandler ChildSelectionChanged;

        private void NotifyChildSelectionChanged()
        {
            ChildSelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnChildPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(IsChecked))
            {
                return;
            }

            this.NotifyChildSelectionChanged();
        }

        private void OnChildSelectionChanged(object sender, EventArgs e)
        {
            this.NotifyChildSelectionChanged();
        }

        /// <summary>
        /// Virtual so a derived tree can supply its own node type; the default builds and
        /// recursively initializes a node of this class.
        /// </summary>
        protected virtual ArchiveDataSourceTreeViewModel CreateChild(Models.HierarchyBuilder<DataModels.DataSource>.Item childDataSource)
        {
            var vm = new ArchiveDataSourceTreeViewModel(childDataSource);
            vm.Initialize();
            return vm;
        }

        public Guid Id => this.dataSource.DataSourceId;

        public string Name => this.dataSource.Name;

        public string Description => this.dataSource.Description;

        public DataModels.DataSource DataSource => this.dataSource;

        public Models.HierarchyBuilder<DataModels.DataSource>.Item Item => this.item;

        public ArchiveDataSourceTreeViewModel Parent { get; protected set; }

        public IEnumerable<ArchiveDataSourceTreeViewModel> Children => this.children;

        public bool IsEnabled { get; set; }

        /// <summary>
        /// Lazy depth-first preorder: for root A with children B (holding C) and D it yields A, B,
        /// C, D.
        /// </summary>
        public IEnumerable<ArchiveDataSourceTreeViewModel> All
        {
            get
            {
                yield return this;

                foreach (var elem in from child in this.Children
                                     from elem in child.All
                                     select elem)
                {
                    yield return elem;
                }
            }
        }

        /// <summary>
        /// The indeterminate null state counts as not selected.
        /// </summary>
        public bool IsSelected => this.isChecked.GetValueOrDefault();

        public bool? IsChecked
        {
            get => this.isChecked;

            set
            {
                if (this.isChecked == value)
                {
                    return;
                }

                // reentrancy check required since both child and parent
                // process check state update.
                if (this.reentrancyCheck)
                {
                    return;
                }

                // The flag is set before the cascade. When this node is set to true, each child in
                // turn recomputes this node, and partway through the loop the children are mixed,
                // giving null. The flag makes that nested set return, so the node keeps the value
                // just assigned.
                this.reentrancyCheck = true;
                this.isChecked = value;
                this.UpdateCheckState();
                // Raised after children and parent are updated; the flag is cleared only after
                // this.
                this.RaisePropertyChanged();
                this.reentrancyCheck = false;
            }
        }

        /// <summary>
        /// Writes the field only: no propagation to children or parent and no change notification.
        /// </summary>
        public void SetIsChecked(bool value)
        {
            this.isChecked = value;
        }

        /// <summary>
        /// Pushes the state down first, then updates upward, so the parent sees the children's new
        /// values.
        /// </summary>
        private void UpdateCheckState()
        {
            if (this.children.Count != 0)
            {
                this.UpdateChildrenCheckState();
            }

            if (this.Parent != null)
            {
                var state = this.Parent.DetermineCheckState();
                this.Parent.IsChecked = state;
            }
        }

        private void UpdateChildrenCheckState()
        {
            foreach (var child in this.Children)
            {
                // A null state is never pushed down, so a mixed state computed from below leaves
                // the children as they are.
                if (this.IsChecked.HasValue)
                {
                    child.IsChecked = this.IsChecked;
                }
            }
        }

        /// <summary>
        /// A leaf returns its own state. Otherwise the result is true if every child is true, false
        /// if every child is false, and null in any other case, for example children true and
        /// false, or true and null.
        /// </summary>
        private bool? DetermineCheckState()
        {
            if (this.children.Count == 0)
            {
                return this.IsChecked;
            }

            if (this.children.Count(x => x.IsChecked.GetValueOrDefault()) == this.children.Count)
            {
                return true;
            }

            if (this.children.Count(x => x.IsChecked == false) == this.children.Count)
            {
                return false;
            }

            return null;
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
