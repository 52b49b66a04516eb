/*
 * Extends an explorer item with an optional context menu. The menu can be set at construction,
 * through a property that raises change notification, or fluently.
 */
using ElleVo.Modules.Menu;
namespace ElleVo.Modules.Explorer.Models
{
	public class ExplorerItemContextMenu : ExplorerItem
	{
		private IMenu contextMenu;

        public ExplorerItemContextMenu(string displayName, System.Func<object> contentActivator = null, System.Action<object> contentDeactivator = null, IMenu contextMenu = null) : base(displayName, contentActivator, contentDeactivator)
        {
            this.contextMenu = contextMenu;
        }

        public IMenu ContextMenu
        {
            get { return contextMenu; }
            set
            {
                if (value != contextMenu)
                {
                    contextMenu = value;
                    NotifyOfPropertyChange(() => ContextMenu);
                }
            }
        }

        /// <summary>
        /// Returns the item for chaining, but unlike the ContextMenu setter it raises no
        /// property-change notification.
        /// </summary>
        public ExplorerItemContextMenu WithContextMenu(IMenu contextMenu)
		{
			this.contextMenu = contextMenu;
			return this;
		}
	}
}
