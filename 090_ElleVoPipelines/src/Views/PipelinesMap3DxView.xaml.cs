/*
 * Code-behind for a WPF user control; the constructor builds its XAML content.
 */
using System.Windows.Controls;

namespace ElleVo.Pipelines.Views
{
    public partial class PipelinesMap3DxView : UserControl
    {
        public PipelinesMap3DxView()
        {
            InitializeComponent();
        }
    }
}
