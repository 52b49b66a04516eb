/*
 * Holds the root nodes of an explorer tree and turns navigation messages into expand-and-select
 * actions. A path that cannot be resolved yet is stored and retried whenever roots are added, so a
 * navigation request can arrive before its nodes exist.
 */
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common;

namespace ElleVo.Modules.Explorer.Models
{
    using Tree = IEnumerable<TreeViewItemBase>;

    public class ExplorerModel : BindableCollection<TreeViewItemBase>, IExplorer, IHandle<ExplorerNavigationMessage>
    {
        protected IEventAggregator eventAggregator;
        /// <summary>
        /// Pending navigation path, kept until an Add makes it resolvable.
        /// </summary>
        private string[] navPath;

        public ExplorerModel(IEventAggregator eventAggregator)
        {
            if (eventAggregator != null)
            {
                this.eventAggregator = eventAggregator;
                eventAggregator.Subscribe(this);
            }
        }

        /// <summary>
        /// Breadth-first walk over roots and all descendants, produced lazily; lazy-load
        /// placeholder children are included.
        /// </summary>
        public Tree All
        {
            get
            {
                var q = new Queue<TreeViewItemBase>(this);
                while (q.Count > 0)
                {
                    var current = q.Dequeue();
                    foreach (var child in current)
                        q.Enqueue(child);
                    yield return current;
                }
            }
        }

        /// <summary>
        /// Apply binds to the collection's single-item Add, so roots are appended in the given
        /// order, not sorted.
        /// </summary>
        public void Add(params TreeViewItemBase[] items)
        {
            items.Apply(Add);

            if (navPath != null && ExpandItem(navPath))
                navPath = null;
        }

        /// <summary>
        /// Acts only on messages whose Sender is this model; empty or null paths are ignored, and
        /// exceptions are swallowed.
        /// </summary>
        public void Handle(ExplorerNavigationMessage message)
        {
            try
            {
                if (message.Sender != this)
                    return;
                var path = message.NavigationPath;
                if (path == null || !path.Any())
                    return;
                if (!ExpandItem(path))
                    navPath = path;
            }
            catch {}
        }

        /// <summary>
        /// For the path {"A","B","C"}: root A is matched, B is expanded, which loads its lazy
        /// children and expands A through the parent link, then C is expanded and selected. If C is
        /// missing, B stays expanded and the method returns false.
        /// </summary>
        private bool ExpandItem(string[] navigationPath)
        {
            try
            {
                var item = Items.FirstOrDefault(i => i.DisplayName == navigationPath.FirstOrDefault());
                if (item != null)
                {
                    foreach (var name in navigationPath.Skip(1))
                    {
                        item = item?.Children.FirstOrDefault(i => i.DisplayName == name);
                        if (item != null)
                            item.IsExpanded = true;
                    }

                    if (item != null)
                    {
                        item.IsSelected = true;
                        return true;
                    }
                }
            }
            catch {}
            return false;
        }

        /// <summary>
        /// Clears the first selected node found in breadth-first order.
        /// </summary>
        public void ClearSelectedItem()
        {
            try
            {
                var item = All.FirstOrDefault(s => s.IsSelected);
                if (item != null)
                    item.IsSelected = false;
            }
            catch {}
        }
    }
}
