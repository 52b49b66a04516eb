/*
 * Code-behind for a WPF user control whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.Pipelines.Views
{
    public partial class PipelineOverageEntityLayerView : UserControl
    {
        public PipelineOverageEntityLayerView()
        {
            InitializeComponent();
        }
    }
}
