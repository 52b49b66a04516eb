/*
 * A context menu that loads the shared menu styles and builds its item containers through
 * MenuItemEx.GetContainer. WPF calls IsItemItsOwnContainerOverride with an item before asking
 * GetContainerForItemOverride for its container. The last item seen is kept in a field and decides
 * which container is built.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ElleVo.Modules.Menu.Controls;
namespace ElleVo.Modules.Menu.Controls
{
    public class ContextMenuEx : ContextMenu
    {
        private object _currentItem;

        public static ContextMenuEx Create()
        {
            return new ContextMenuEx();
        }

        public ContextMenuEx()
        {
            var resourceDictionary = new ResourceDictionary
            {
                Source = new Uri("/ElleVo.Framework;component/Modules/Menu/Resources/Styles.xaml", UriKind.Relative)
            };
            Resources.MergedDictionaries.Add(resourceDictionary);
            // Because the dictionary is merged into Resources, FindResource calls in GetContainer
            // resolve the style keys from this menu.
            ItemTemplate = resourceDictionary["menuTemplate"] as HierarchicalDataTemplate;
        }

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
