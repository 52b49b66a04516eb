// Stand-in for Infragistics WPF (Ribbon): ApplicationMenu2010Item, a backstage entry as a plain WPF menu item.
using System.Windows;

namespace Infragistics.Windows.Ribbon
{
    public class ApplicationMenu2010Item : System.Windows.Controls.MenuItem
    {
        public static readonly DependencyProperty KeyTipProperty = RibbonToolHelper.KeyTipProperty.AddOwner(typeof(ApplicationMenu2010Item));

        public static readonly DependencyProperty ImageProperty = RibbonToolHelper.SmallImageProperty.AddOwner(typeof(ApplicationMenu2010Item));
    }
}
