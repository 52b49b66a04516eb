using System.Collections.Generic;
using Caliburn.Micro;
using ElleVo.Modules.Menu.Models;

namespace ElleVo.Modules.Menu
{
    /// <summary>
    /// The shell's main menu: the top-level items, which modules add to.
    /// </summary>
    public interface IMenu : IObservableCollection<MenuItemBase>
    {
        /// <summary>
        /// Every item of the menu, breadth first.
        /// </summary>
        IEnumerable<MenuItemBase> All { get; }

        void Add(params MenuItemBase[] items);
    }
}
