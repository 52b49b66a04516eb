// Stand-in for Infragistics WPF (Ribbon): ApplicationMenu2010, the backstage menu as a plain WPF items control.
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Windows.Ribbon
{
    public class ApplicationMenu2010 : ItemsControl
    {
        public static readonly DependencyProperty CaptionProperty = RibbonToolHelper.CaptionProperty.AddOwner(typeof(ApplicationMenu2010));

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }
    }
}
