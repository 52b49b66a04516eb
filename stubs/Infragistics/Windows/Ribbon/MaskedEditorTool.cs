// Stand-in for Infragistics WPF (Ribbon): MaskedEditorTool, a plain WPF System.Windows.Controls.TextBox with the ribbon tool id.
using System.Windows;

namespace Infragistics.Windows.Ribbon
{
    public class MaskedEditorTool : System.Windows.Controls.TextBox, IRibbonTool
    {
        public static readonly DependencyProperty IdProperty = RibbonToolHelper.IdProperty.AddOwner(typeof(MaskedEditorTool));

        public string Id
        {
            get { return (string)GetValue(IdProperty); }
            set { SetValue(IdProperty, value); }
        }
    }
}
