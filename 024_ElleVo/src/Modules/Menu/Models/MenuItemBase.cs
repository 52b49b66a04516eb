/*
 * The base of the menu model. Each item has a header, a priority and a bindable child collection.
 * Enumerating an item yields its direct children, so collection initialisers and foreach work one
 * level deep. All walks the whole subtree breadth-first, starting with the item itself.
 */
using System.Collections;
using System.Collections.Generic;
using Caliburn.Micro;

namespace ElleVo.Modules.Menu.Models
{
	public abstract class MenuItemBase : PropertyChangedBase, IEnumerable<MenuItemBase>
	{
		public static MenuItemBase Separator
		{
			// Each access creates a new separator, so no separator instance is shared between
			// menus.
			get { return new MenuItemSeparator(); }
		}
		public IObservableCollection<MenuItemBase> Children { get; }
		protected MenuItemBase()
		{
			Children = new BindableCollection<MenuItemBase>();
		}
		#region Properties
		private string header;
		/// <summary>
		/// Gets or sets the header.
		/// </summary>
		/// <value>The header.</value>
		public string Header
		{
			get { return header; }
			set
			{
				header = value;
				NotifyOfPropertyChange(() => Header);
			}
		}
		/// <summary>
		/// Gets or sets the priority.
		/// </summary>
		/// <value>The priority.</value>
		public int Priority { get; set; }
		#endregion

		public void Add(params MenuItemBase[] menuItems)
		{
			// Items are appended in argument order through Caliburn.Micro's Apply extension.
			menuItems.Apply(m => Children.Add(m));
		}

		public IEnumerator<MenuItemBase> GetEnumerator()
		{
			return Children.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Return all menuitems
		/// </summary>
		public IEnumerable<MenuItemBase> All
		{
			get
			{
				// The item itself comes first, then its descendants level by level. Example: a
				// root with children A and B, where A has child A1, yields root, A, B, A1.
				yield return this;
				// A leaf yields only itself.
				if (Children.Count == 0) yield break;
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
	}

	public class MenuItemSeparator : MenuItemBase { }
}
