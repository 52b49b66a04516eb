/*
 * Code-behind with no logic beyond building the control from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Pipelines.Views
{
    public partial class PipelineGraphics3DView : UserControl
    {
        public PipelineGraphics3DView()
        {
            InitializeComponent();
        }
    }
}
