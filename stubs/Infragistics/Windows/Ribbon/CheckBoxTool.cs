// Stand-in for Infragistics WPF (Ribbon): CheckBoxTool, a plain WPF System.Windows.Controls.CheckBox with the ribbon tool id.
using System.Windows;

namespace Infragistics.Windows.Ribbon
{
    public class CheckBoxTool : System.Windows.Controls.CheckBox, IRibbonTool
    {
        public static readonly DependencyProperty IdProperty = RibbonToolHelper.IdProperty.AddOwner(typeof(CheckBoxTool));

        public string Id
        {
            get { return (string)GetValue(IdProperty); }
            set { SetValue(IdProperty, value); }
        }
    }
}
