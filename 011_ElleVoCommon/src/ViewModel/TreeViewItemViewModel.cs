/*
 * Base node for a WPF tree view model with parent links, lazily loaded children and tri-state
 * check boxes. A lazy node starts with one shared placeholder child. Expanding the node swaps that
 * placeholder for the real children from LoadChildren. Expanding a node also expands its
 * ancestors. Checking a node pushes the value down to its descendants and recomputes each
 * ancestor's state from its children.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Common.ViewModel
{
    public class TreeViewItemViewModel : ViewModelBase
    {
        private readonly ObservableCollection<TreeViewItemViewModel> _children;

        private TreeViewItemViewModel _parent;
        private bool _isExpanded;
        private bool _isSelected;

        /// <summary>
        /// One static instance shared by every lazy node, recognised by reference in HasDummyChild.
        /// </summary>
        private static readonly TreeViewItemViewModel DummyChild = new TreeViewItemViewModel();

        protected TreeViewItemViewModel(TreeViewItemViewModel parent, bool lazyLoadChildren = false)
        {
            _parent = parent;
            _children = new ObservableCollection<TreeViewItemViewModel>();

            if (lazyLoadChildren)
            {
                _children.Add(DummyChild);
            }
        }

        /// <summary>
        /// No parent is set here; Parent has a protected setter for assigning one later.
        /// </summary>
        protected TreeViewItemViewModel(bool lazyLoadChildren)
        {
            _children = new ObservableCollection<TreeViewItemViewModel>();

            if (lazyLoadChildren)
            {
                _children.Add(DummyChild);
            }
        }

        protected TreeViewItemViewModel()
        {
            _children = new ObservableCollection<TreeViewItemViewModel>();
        }
        public ImageSource ImageSource { get; set; }
        public ObservableCollection<TreeViewItemViewModel> Children => _children;

        public bool HasDummyChild => Children.Count == 1 && Children[0] == DummyChild;

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }

                // Expand all the way up to the root.
                if (_isExpanded && _parent != null)
                {
                    // Runs even when this node was already expanded, so each assignment of true
                    // walks the whole ancestor chain again.
                    _parent.IsExpanded = true;
                }

                // Lazy load the child items, if necessary.
                if (HasDummyChild)
                {
                    // This check does not depend on the new value, so even assigning false
                    // triggers the load; removing the placeholder first means a later expansion
                    // finds no placeholder, unless LoadChildren adds one back.
                    Children.Remove(DummyChild);
                    LoadChildren();
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                    try
                    {
                        HandleIsSelected(_isSelected);
                    }
                    catch (Exception ex)
                    {
                        ThemedMessageBoxViewModel.Show(ex.Message);
                    }
                }
            }
        }

        protected virtual void HandleIsSelected(bool isSelected)
        {
            // do nothing
        }
        #region IsChecked

        private bool? _isChecked = false;

        public bool? IsChecked
        {
            get { return _isChecked; }
            set { SetIsChecked(value, updateChildren: true, updateParent: true); }
        }

        public void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            if (value == _isChecked)
            {
                return;
            }

            _isChecked = value;

            // A null (mixed) value is never pushed down; a definite value is, with updateParent
            // false so each child does not re-verify this node while it is being set.
            if (updateChildren && _isChecked.HasValue)
            {
                foreach (TreeViewItemViewModel child in Children)
                {
                    child.SetIsChecked(_isChecked, updateChildren: true, updateParent: false);
                }
            }

            if (updateParent && Parent != null)
            {
                // Ancestors are updated before this node raises its own IsChecked change.
                Parent.VerifyCheckState();
            }

            OnPropertyChanged("IsChecked");
        }

        public void VerifyCheckState()
        {
            // For example, children true and true give true, and true and false give null; with no
            // children the state stays null.
            bool? state = null;
            for (int i = 0; i < Children.Count; ++i)
            {
                bool? current = Children[i].IsChecked;
                if (i == 0)
                {
                    state = current;
                }
                else if (state != current)
                {
                    state = null;
                    break;
                }
            }

            // Passing updateParent true carries the recomputation toward the root, and it stops
            // early at any node whose state is unchanged, because SetIsChecked returns on equal
            // values.
            SetIsChecked(state, updateChildren: false, updateParent: true);
        }

        /// <summary>
        /// Override to fill Children when a lazy node's placeholder is first removed.
        /// </summary>
        protected virtual void LoadChildren()
        {

        }

        #endregion

        #region Parent

        public TreeViewItemViewModel Parent
        {
            get { return _parent; }
            protected set { _parent = value; }
        }

        #endregion
    }
}
