/*
 * Base tree node for the explorer. It keeps its children sorted by Priority and then DisplayName,
 * tracks its parent so expansion spreads upward, and supports lazy loading through a shared
 * placeholder child that is swapped for real children on first expansion. Changes to Selection go
 * through a virtual hook before notification.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using Caliburn.Micro;

namespace ElleVo.Modules.Explorer.Models
{
    public class TreeViewItemBase : PropertyChangedBase, IEnumerable<TreeViewItemBase>, IHaveDisplayName, IDisposable
    {
        /// <summary>
        /// One placeholder shared by every lazily loaded node; HasDummyChild recognises it by
        /// reference.
        /// </summary>
        private static readonly TreeViewItemBase DummyChild = new TreeViewItemBase(string.Empty);

        private readonly IObservableCollection<TreeViewItemBase> children;
        private TreeViewItemBase parent;
        private string displayName;
        private string _description = string.Empty;
        private bool isExpanded;
        private bool isSelected;
        private object symbolContent;

        protected TreeViewItemBase(string displayName, TreeViewItemBase parent = null, bool lazyLoadChildren = false)
        {
            this.displayName = displayName;
            this.parent = parent;
            children = new BindableCollection<TreeViewItemBase>();
            if (lazyLoadChildren)
                children.Add(DummyChild);
            Priority = 100;
        }

        /// <summary>
        /// Insertion sort: ascending Priority, then DisplayName. With children at priorities 50,
        /// 100 "B", 100 "D" and 200, adding priority 100 "C" passes 50 and "B" and stops at "D", so
        /// it is inserted at index 2. A child with a null DisplayName never stops the scan.
        /// </summary>
        public void Add(params TreeViewItemBase[] childItems)
        {
            foreach (var child in childItems)
            {
                var loc = 0;
                foreach (var c in Children)
                {
                    if (c.Priority == child.Priority)
                    {
                        if (c.DisplayName?.CompareTo(child.DisplayName) > 0)
                            break;
                    }
                    else if (c.Priority > child.Priority)
                        break;
                    loc++;
                }

                // Parent must be set so that expanding the child also expands this node.
                child.Parent = this;
                Children.Insert(loc, child);
            }
        }

        /// <summary>
        /// Items that are not children are ignored; removed children lose their parent link.
        /// </summary>
        public void Remove(params TreeViewItemBase[] childItems)
        {
            foreach (var child in childItems)
            {
                if (Children.Contains(child))
                {
                    child.Parent = null;
                    Children.Remove(child);
                }
            }
        }

        public string DisplayName
        {
            get { return displayName; }
            set
            {
                if (displayName == value)
                    return;
                displayName = value;
                NotifyOfPropertyChange(() => DisplayName);
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                if (_description == value)
                    return;

                _description = value;
                NotifyOfPropertyChange(() => Description);
            }
        }

        public object SymbolContent
        {
            get { return symbolContent; }
            set
            {
                if (symbolContent == value)
                    return;
                symbolContent = value;
                NotifyOfPropertyChange(() => SymbolContent);
            }
        }

        /// <summary>
        /// Defaults to 100 and is read only when a child is inserted; changing it afterwards does
        /// not reorder the child.
        /// </summary>
        public int Priority { get; set; }

        public IObservableCollection<TreeViewItemBase> Children
        {
            get { return children; }
        }

        public bool HasDummyChild
        {
            get { return Children.Count == 1 && Children[0] == DummyChild; }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                if (value != isExpanded)
                {
                    isExpanded = value;
                    NotifyOfPropertyChange(() => IsExpanded);
                }

                // Recursion toward the root opens every ancestor of an expanded node.
                if (isExpanded && parent != null)
                    parent.IsExpanded = true;

                // Runs on any assignment while the placeholder is the only child, including
                // setting false.
                if (HasDummyChild)
                {
                    Children.Remove(DummyChild);
                    LoadChildren();
                }
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (value != isSelected)
                {
                    isSelected = value;
                    // The hook runs before IsSelected notification, so overrides see the new state
                    // first.
                    HandleIsSelected(isSelected);
                    NotifyOfPropertyChange(() => IsSelected);
                }
            }
        }
        protected virtual void HandleIsSelected(bool isSelected)
        {
            Refresh();
        }

        public object Tag { get; set; }

        protected virtual void LoadChildren()
        {}

        public TreeViewItemBase Parent
        {
            get { return parent; }
            protected set { parent = value; }
        }

        public IEnumerator<TreeViewItemBase> GetEnumerator()
        {
            return Children.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public static Image ImageFromImageSource(ImageSource imageSource)
        {
            return new Image { Source = imageSource, Height = 16, Width = 16 };
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes all descendants depth-first, but the node remains in its parent's collection.
        /// </summary>
        public virtual void Dispose()
        {
            foreach(var child in Children)
                child.Dispose();
        }

        #endregion
    }
}
