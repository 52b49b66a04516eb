// Stand-in for Infragistics WPF (Ribbon): ApplicationMenu, the ribbon's File menu as a plain WPF menu item.
using System.Windows;

namespace Infragistics.Windows.Ribbon
{
    public class ApplicationMenu : System.Windows.Controls.MenuItem
    {
        public static readonly DependencyProperty CaptionProperty = RibbonToolHelper.CaptionProperty.AddOwner(typeof(ApplicationMenu));

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }
    }
}
