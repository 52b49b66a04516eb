/*
 * Code-behind of a WPF user control; InitializeComponent in the constructor builds its XAML tree.
 */
using System.Windows.Controls;

namespace ElleVo.Pipelines.Views
{
    public partial class PipelinesMapLayerView : UserControl
    {
        public PipelinesMapLayerView()
        {
            InitializeComponent();
        }
    }
}
