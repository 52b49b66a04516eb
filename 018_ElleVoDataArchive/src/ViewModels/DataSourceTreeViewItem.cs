/*
 * A tree node for the data source picker. The name-only constructor builds a group node that can
 * never stay selected. The summary constructor makes a node selectable only when its source has a
 * parent id. All walks a subtree depth-first, Path joins ancestor names with '/', and
 * HandleIsSelected undoes selection on a node that is not selectable.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVo.DataArchive.Query.Models;
using ElleVo.Modules.Explorer.Models;

namespace ElleVo.DataArchive.ViewModels
{
    internal class DataSourceTreeViewItem : TreeViewItemBase
    {
        public const char SeparatorChar = '/';
        private string path;
        public DataSourceTreeViewItem(string name) : base(name)
        {
            IsSelectable = false;
        }

        public DataSourceTreeViewItem(DataSourceSummary dataSource) : base(dataSource.Name)
        {
            DataSource = dataSource;
            if (dataSource.ParentId != null)
            {
                IsSelectable = true;
            }
        }

        public bool IsSelectable { get; set; }

        public DataSourceSummary DataSource { get; private set; }

        /// <summary>
        /// Yields this node first and then each child's whole subtree, so a parent always comes
        /// before its descendants; children of other types are skipped.
        /// </summary>
        public IEnumerable<DataSourceTreeViewItem> All
        {
            get
            {
                yield return this;
                foreach (var child in Children.OfType<DataSourceTreeViewItem>())
                {
                    foreach (var d in child.All)
                    {
                        yield return d;
                    }
                }
            }
        }

        /// <summary>
        /// Built once and cached in path, so a later rename or move is not reflected.
        /// </summary>
        public string Path
        {
            get
            {
                if (string.IsNullOrEmpty(path))
                {
                    path = DisplayName;
                    var p = Parent;
                    // A root node has no parent, so its path is just its own name.
                    // Example: "Gnss" under "Vessel" gives "Vessel/Gnss".
                    while (p != null)
                    {
                        path = $"{p.DisplayName}{SeparatorChar}{path}";
                        p = p.Parent;
                    }
                }

                return path;
            }
        }

        /// <summary>
        /// Reads the IsSelected property rather than the argument, and clears it on a
        /// non-selectable node.
        /// </summary>
        protected override void HandleIsSelected(bool isSelected)
        {
            if (!IsSelectable && IsSelected)
            {
                IsSelected = false;
            }
        }
    }
}
