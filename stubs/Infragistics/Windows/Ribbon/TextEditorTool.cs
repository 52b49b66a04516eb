// Stand-in for Infragistics WPF (Ribbon): TextEditorTool, a plain WPF System.Windows.Controls.TextBox with the ribbon tool id.
using System.Windows;

namespace Infragistics.Windows.Ribbon
{
    public class TextEditorTool : System.Windows.Controls.TextBox, IRibbonTool
    {
        public static readonly DependencyProperty IdProperty = RibbonToolHelper.IdProperty.AddOwner(typeof(TextEditorTool));

        public string Id
        {
            get { return (string)GetValue(IdProperty); }
            set { SetValue(IdProperty, value); }
        }
    }
}
