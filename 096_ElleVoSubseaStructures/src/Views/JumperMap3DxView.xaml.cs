/*
 * Code-behind for a WPF user control; its constructor only loads XAML.
 */
using System.Windows.Controls;

namespace ElleVo.SubseaStructures.Views
{
    public partial class JumperMap3DxView : UserControl
    {
        public JumperMap3DxView()
        {
            InitializeComponent();
        }
    }
}
