// Stand-in for Infragistics WPF (Ribbon): ComboEditorTool, the combo editor as a ribbon tool.
using System.Windows;
using Infragistics.Windows.Editors;

namespace Infragistics.Windows.Ribbon
{
    public class ComboEditorTool : XamComboEditor, IRibbonTool
    {
        public static readonly DependencyProperty IdProperty = RibbonToolHelper.IdProperty.AddOwner(typeof(ComboEditorTool));

        public string Id
        {
            get { return (string)GetValue(IdProperty); }
            set { SetValue(IdProperty, value); }
        }
    }
}
