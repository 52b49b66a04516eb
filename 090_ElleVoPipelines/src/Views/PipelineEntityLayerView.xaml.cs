/*
 * WPF user control; its content comes from XAML that InitializeComponent loads.
 */
using System.Windows.Controls;

namespace ElleVo.Pipelines.Views
{
    public partial class PipelineEntityLayerView : UserControl
    {
        public PipelineEntityLayerView()
        {
            InitializeComponent();
        }
    }
}
