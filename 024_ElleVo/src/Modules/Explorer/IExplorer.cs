using System.Collections.Generic;
using Caliburn.Micro;
using ElleVo.Modules.Explorer.Models;

namespace ElleVo.Modules.Explorer
{
    /// <summary>
    /// An explorer tree: the root items, which modules add to.
    /// </summary>
    public interface IExplorer : IObservableCollection<TreeViewItemBase>
    {
        /// <summary>
        /// Every item of the tree, breadth first.
        /// </summary>
        IEnumerable<TreeViewItemBase> All { get; }

        void Add(params TreeViewItemBase[] items);

        void ClearSelectedItem();
    }
}
