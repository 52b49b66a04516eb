/*
 * WPF user control whose constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.SubseaStructures.Views
{
    public partial class StructureView : UserControl
    {
        public StructureView()
        {
            InitializeComponent();
        }
    }
}
