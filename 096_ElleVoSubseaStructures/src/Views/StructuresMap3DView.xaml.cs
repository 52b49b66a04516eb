/*
 * WPF user control; the constructor only loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.SubseaStructures.Views
{
    public partial class StructuresMap3DView : UserControl
    {
        public StructuresMap3DView()
        {
            InitializeComponent();
        }
    }
}
