using System.Collections.Generic;
using Caliburn.Micro;
using ElleVo.Modules.Menu.Models;

namespace ElleVo.Modules.Menu.Models
{
	/// <summary>
	/// Invisible root node for menu item trees.
	/// </summary>
	public class MenuModel : BindableCollection<MenuItemBase>, IMenu
	{
		/// <summary>
		/// Return all menuitems
		/// </summary>
		public IEnumerable<MenuItemBase> All
		{
			get
			{
				// Breadth-first over the top-level items. Unlike MenuItemBase.All, no root is
				// yielded because this collection is the invisible root.
				var queue = new Queue<MenuItemBase>(this);
				while (queue.Count > 0)
				{
					MenuItemBase item = queue.Dequeue();
					foreach (MenuItemBase menuItem in item)
					{
						queue.Enqueue(menuItem);
					}
					yield return item;
				}
			}
		}

		/// <summary>
		/// Adds the menu items.
		/// </summary>
		/// <param name="items">The items.</param>
		public void Add(params MenuItemBase[] items)
		{
			// Each item is appended in argument order through the inherited single-item Add.
			items.Apply(i => base.Add(i));
		}
	}
}
