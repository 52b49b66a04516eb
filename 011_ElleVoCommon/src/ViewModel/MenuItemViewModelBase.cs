/*
 * Base view model whose MenuItems returns a new empty list on every read unless a subclass
 * overrides it.
 */
using System.Collections.Generic;

namespace ElleVo.Common.ViewModel
{
    public class MenuItemViewModelBase : ViewModelBase, IMenuItems
    {
        #region IMenuItems Members

        public virtual IEnumerable<WPFMenuItem> MenuItems => new List<WPFMenuItem>();
        #endregion
    }
}
