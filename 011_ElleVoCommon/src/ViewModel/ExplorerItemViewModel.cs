/*
 * Holds one node of an explorer tree and adds a sort priority, a context menu, a content control
 * and a navigation event to the base tree item. AddChild keeps the children ordered by Priority as
 * each child is inserted. Content and DisplayContent always hold the same control. Navigation
 * requests are raised through OnNavigation.
 */
using ElleVo.Common.Interfaces;
using System;
using System.Windows.Controls;

namespace ElleVo.Common.ViewModel
{
    public class ExplorerItemViewModel : TreeViewItemViewModel, INavigable
    {
        public ExplorerItemViewModel()
            : this(false)
        {
        }

        public ExplorerItemViewModel(bool lazyLoadChildren)
            : base(lazyLoadChildren)
        {
            // Default priority. AddChild places children in ascending order of this value.
            Priority = 50;
        }

        public int Priority { get; set; }

        private WPFMenuItem menuOptions;

        public virtual WPFMenuItem MenuOptions
        {
            get
            {
                return menuOptions;
            }
            set
            {
                if (value != menuOptions)
                {
                    menuOptions = value;
                    RaisePropertyChanged("MenuOptions");

                }
            }
        }

        private Control content;

        public virtual Control Content
        {
            get
            {
                return content;
            }
            set
            {
                if (value != content)
                {
                    content = value;
                    RaisePropertyChanged("Content");
                    // DisplayContent only returns Content, so views bound to it need their own
                    // change notice.
                    RaisePropertyChanged("DisplayContent");
                }
            }
        }

        public Control DisplayContent
        {
            get
            {
                return Content;
            }
        }

        public void AddChild(ExplorerItemViewModel item)
        {
            // The item goes after every child whose priority is less than or equal to its own. For
            // example, with children at priorities 10, 50 and 80, a new item at 50 goes to index
            // 2. Equal priorities therefore keep the order in which they were added.
            var insertIndex = 0;
            foreach (var child in Children)
            {
                // Children that are not ExplorerItemViewModel never stop the scan, so the new item
                // is placed after them.
                var explorerItem = child as ExplorerItemViewModel;
                if (explorerItem != null && explorerItem.Priority > item.Priority)
                {
                    break;
                }

                insertIndex += 1;
            }
            // Parent is set before the insert, so the child is already linked when Children
            // reports the change.
            item.Parent = this;
            Children.Insert(insertIndex, item);
        }

        public virtual void NavigateDataCategory(NavigationEventArgs e)
        {
        }

        public event EventHandler<NavigationEventArgs> Navigation;

        public void OnNavigation(NavigationEventArgs e)
        {
            // The null check covers the case where nothing has subscribed to Navigation.
            if (Navigation != null)
            {
                Navigation(this, e);
            }
        }
    }
}
