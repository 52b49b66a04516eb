/*
 * A menu bar that records each item in IsItemItsOwnContainerOverride and hands it to
 * MenuItemEx.GetContainer, so every container matches its item's type.
 */
using System.Windows;
using System.Windows.Controls;
using ElleVo.Modules.Menu.Controls;

namespace ElleVo.Modules.Menu.Controls
{
	public class MenuEx : System.Windows.Controls.Menu
	{
		private object _currentItem;

		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			_currentItem = item;
			return base.IsItemItsOwnContainerOverride(item);
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			return MenuItemEx.GetContainer(this, _currentItem);
		}
	}
}
