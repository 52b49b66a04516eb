/*
 * A menu item control whose child containers, like those of MenuEx and ContextMenuEx, are chosen
 * per data item by GetContainer.
 */
using System.Windows;
using System.Windows.Controls;
using ElleVo.Modules.Menu.Models;

namespace ElleVo.Modules.Menu.Controls
{
    public class MenuItemEx : System.Windows.Controls.MenuItem
    {
        private object _currentItem;

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            _currentItem = item;
            return base.IsItemItsOwnContainerOverride(item);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return GetContainer(this, _currentItem);
        }

        internal static DependencyObject GetContainer(FrameworkElement frameworkElement, object item)
        {
            // A MenuItemSeparator becomes a Separator with the standard separator style.
            if (item is MenuItemSeparator)
            {
                return new Separator { Style = (Style)frameworkElement.FindResource(SeparatorStyleKey) };
            }
            // Other items get a MenuItemEx styled by resource key: "CheckableMenuItem" for a
            // CheckableMenuItem, "MenuItem" otherwise. FindResource throws if the key is not in
            // scope. Each container is itself a MenuItemEx, so nested submenus repeat this choice.
            string value = item is CheckableMenuItem
                ? "CheckableMenuItem"
                : "MenuItem";
            return new MenuItemEx { Style = (Style)frameworkElement.FindResource(value) };
        }
    }
}
