/*
 * Code-behind whose constructor only calls InitializeComponent to load the markup.
 */
using System.Windows.Controls;

namespace ElleVo.Pipelines.Views
{
    public partial class PipelineMap3DxView : UserControl
    {
        public PipelineMap3DxView()
        {
            InitializeComponent();
        }
    }
}
