/*
 * Fluent helpers that set a node's SymbolContent to a text symbol, a 16×16 image or any visual,
 * and return the node typed as T so calls can be chained.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ElleVo.Modules.Explorer.Models
{
    public static class FluentExtensions
    {
        /// <summary>
        /// The font family is given by name; the other overload takes a FontFamily instance.
        /// </summary>
        public static T WithUISymbol<T>(this T item, string uiSymbol, string fontFamily = "Segoe UI Symbol")
            where T : TreeViewItemBase
        {
            item.SymbolContent = new TextBlock {Text = uiSymbol, FontFamily = new FontFamily(fontFamily)};
            return item;
        }

        public static T WithUISymbol<T>(this T item, string uiSymbol, FontFamily fontFamily)
            where T : TreeViewItemBase
        {
            item.SymbolContent = new TextBlock {Text = uiSymbol, FontFamily = fontFamily};
            return item;
        }

        public static T WithImageSource<T>(this T item, ImageSource imageSource)
            where T : TreeViewItemBase
        {
            item.SymbolContent = new Image { Source = imageSource, Height = 16, Width = 16 };
            return item;
        }

        public static T WithUISymbol<T>(this T item, Visual visual)
            where T : TreeViewItemBase
        {
            item.SymbolContent = visual;
            return item;
        }
    }
}
