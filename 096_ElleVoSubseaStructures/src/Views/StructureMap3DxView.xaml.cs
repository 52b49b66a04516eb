/*
 * WPF user control code-behind whose constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.SubseaStructures.Views
{
    public partial class StructureMap3DxView : UserControl
    {
        public StructureMap3DxView()
        {
            InitializeComponent();
        }
    }
}
