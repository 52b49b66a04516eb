/*
 * WPF user control; construction loads its XAML-declared elements, adding nothing else.
 */
using System.Windows.Controls;

namespace ElleVo.Pipelines.Views
{
    public partial class PipelineMapLayerView : UserControl
    {
        public PipelineMapLayerView()
        {
            InitializeComponent();
        }
    }
}
